/*
 * Runs the bundled 7z.exe command-line tool to create and unpack archives. Each operation builds
 * an argument list, joins it with spaces into a ProcessStartInfo from the shared factory, and
 * passes it to ProcessHelper.RunCmd. Adding drops repeated paths and checks afterwards that the
 * archive exists; extracting creates the output folder first and logs what landed there.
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
    private static readonly IFluentLog Log = typeof (SevenZipWrapper).PrepareLogger();

    /// <summary>
    /// Resolved against the application's base directory, not the current working directory.
    /// </summary>
    private static readonly string Utility7ZipPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Externals\7z.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding to archive {archive}: {files.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(";")}");
        // For example, three files where two share a full path give a set of two, so the warning
        // fires and only two paths are passed.
        var uniquePaths = files.Select(x => x.FullName).ToHashSet();
        if (uniquePaths.Count != files.Count)
        {
            Log.Warn($"Duplicate files are being archived, resulting archive may be invalid: {files.Select(x => x.FullName)}");
        }
            
        var processInfo = CreateProcessStartInfo();
        // "a" is 7-Zip's add command and -y answers yes to its prompts; paths are quoted so spaces
        // survive joining.
        var arguments = new List<string>
        {
            "a",
            "-y",
            $"\"{archive.FullName}\"",
        };
        uniquePaths.Select(x => $"\"{x}\"").ForEach(arguments.Add);
        processInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(processInfo);
        // FileInfo caches Exists and Length, so without a refresh the check would read the state
        // from before the tool ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Couldn't create archive {archive}");
        }
        Log.Info($"Archive was created: {archive}, size: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo destination)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, destination));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"Extracting archive: {args}");
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"Creating output folder: {args.OutputDirectory}");
            args.OutputDirectory.Create();
        }
            
        var processInfo = CreateProcessStartInfo();
        // "x" extracts with folder paths kept; -o takes the folder with no space after the switch.
        var arguments = new List<string>
        {
            "x",
            $"\"{args.Archive.FullName}\"",
            $"-o\"{args.OutputDirectory.FullName}\"",
            args.OverwriteAll ? "-y" : string.Empty
        };
            
        processInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(processInfo);
            
        // EnumerateFiles lists only the top level of the output folder, not subfolders.
        Log.Info("Archive extracted, files: " + args.OutputDirectory.EnumerateFiles().Select(x => $"\n{x.Name}; {x.Length} bytes").JoinStrings(";"));
    }

    private static ProcessStartInfo CreateProcessStartInfo()
    {
        return new ProcessStartInfo(Utility7ZipPath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
