/*
 * Creates and extracts archives by running a bundled 7za.exe as a hidden process with redirected
 * output, building its command line from quoted paths. AddToArchive passes each distinct file path
 * after the "a" command, then checks that the archive exists on disk. ExtractArchive creates the
 * output directory if needed, runs "x" with an -o target and an optional -y, then logs the files
 * it finds. Both methods get their process settings from PrepareStartInfo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipArchiver : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipArchiver).PrepareLogger();

    /// <summary>
    /// The path is resolved against the application base directory, so 7za.exe must sit beside the
    /// running program.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7za.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding {archive} to archive, file count: {files.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(", ")}");
        // The default string comparison is case-sensitive, so only exact duplicate paths collapse.
        // For example, three files where two share one full path give a set of 2, and the warning
        // fires.
        var filePaths = files.Select(static x => x.FullName).ToHashSet();
        if (filePaths.Count != files.Count)
        {
            Log.Warn($"File selections contains list with identical paths, but different casing: {files.Select(x => x.FullName)}");
        }
        var startInfo = PrepareStartInfo();
        var arguments = new List<string>
        {
            "a",
            "-bb1",
            $"\"{archive.FullName}\""
        };
        filePaths.Select(x => $"\"{x}\"").ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches its state, so without Refresh the Exists and Length checks would reflect
        // the time before the process ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            var message = $"Failed to create archive at location {archive}";
            throw new FileNotFoundException(message);
        }
        Log.Info($"Created archive {archive} (length: {archive.Length})");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($"Exporting archive {extractArguments}");
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory doesn't exist, creating {extractArguments.OutputDirectory}");
            extractArguments.OutputDirectory.Create();
        }
        var startInfo = PrepareStartInfo();
        var arguments = new List<string>
        {
            "x",
            $"\"{extractArguments.Archive.FullName}\"",
            $"-o\"{extractArguments.OutputDirectory.FullName}\"",
            extractArguments.OverwriteAll ? "-y" : string.Empty
        };
        startInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // This lists only the top-level files in the output directory, including any that were
        // there before extraction.
        Log.Info("Export complete, extracted files: " + (from x in extractArguments.OutputDirectory.EnumerateFiles()
            select $"\r\n{x.Name}, length: {x.Length}").JoinStrings(", "));
    }

    private static ProcessStartInfo PrepareStartInfo()
    {
        return new ProcessStartInfo(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
