/*
 * Runs an external 7z.exe from the application's base directory to create and unpack archives.
 * Each operation builds a hidden ProcessStartInfo with redirected output, joins quoted arguments
 * with spaces, and hands it to ProcessHelper.RunCmd. Success is judged by checking the filesystem
 * afterwards. Adding removes repeated input paths and throws if no archive appears, while
 * extracting first creates the output directory and then logs the files found there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();    private static readonly string SevenZipExecutablePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding files to arhive '{archive}': {files.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(", ")}");
        // Repeated paths collapse in this set, and only the set reaches 7z, so three inputs with
        // one repeat yield two path arguments.
        var uniquePaths = files.Select(x => x.FullName).ToHashSet();
        if (uniquePaths.Count != files.Count)
        {
            Log.Warn($"Duplicate files detected: {files.Select(x => x.FullName).JoinStrings(", ")}");
        }
        var processStartInfo = CreateStartInfo();
        var arguments = new List<string>()
        {
            "a",
            "-bd",
            $"\"{archive.FullName}\"",
        };
        uniquePaths.Select(x => $"\"{x}\"").ForEach(arguments.Add);
        processStartInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(processStartInfo);
        // FileInfo caches Exists and Length, so without Refresh the check below would see the
        // state from before the process ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Process failed - has not created the archive {archive}");
        }
        Log.Info($"Archive has been created: {archive}, length: {archive.Length}b");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extract archive {arguments}");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory {arguments.OutputDirectory} does not exist, creating..");
            arguments.OutputDirectory.Create();
        }

        var processStartInfo = CreateStartInfo();
        // When OverwriteAll is false the list still holds an empty entry, so the joined arguments
        // end with an extra space.
        var cmdArguments = new List<string>()
        {
            $"x", 
            $"\"{arguments.Archive.FullName}\"", 
            $"-o\"{arguments.OutputDirectory.FullName}\"",
            arguments.OverwriteAll ? "-y" : string.Empty,
        };
        processStartInfo.Arguments = cmdArguments.JoinStrings(" ");
        ProcessHelper.RunCmd(processStartInfo);
        // EnumerateFiles lists only the top level of the output directory, including files that
        // were there before extraction.
        Log.Info("Extracted files for the archive:\n\t" + arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n\t"));
    }

    private static ProcessStartInfo CreateStartInfo()
    {
        // Both streams are redirected, so 7z output goes to the parent process rather than a
        // console window.
        return new ProcessStartInfo(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
