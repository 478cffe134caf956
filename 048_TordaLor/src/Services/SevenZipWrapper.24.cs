/*
 * Runs the 7z.exe tool found in the application's base directory, either to build zip archives or
 * to extract archives. Each public call builds a hidden process setup with redirected output,
 * quotes the paths into 7-Zip switches, runs it through ProcessHelper.RunCmd, then logs the
 * result. The two-argument extract overload wraps its inputs and defers to the other.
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
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding files to archive [{archive}]:\n{files.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n")}");
        // Duplicate full paths collapse here, so each path is passed once. For example, three
        // files where two share a path give a set of two, and that mismatch triggers the warning.
        var filePathToFile = files.Select(x => x.FullName).ToHashSet();

        if (filePathToFile.Count != files.Count)
        {
            Log.Warn($"Some files seems to have the same path, will skip duplicates:\n{files.Select(x => x.FullName).JoinStrings("\n")}");
        }

        var processStartInfo = PrepareProcessStartInfo();

        // 7-Zip's add command writes zip format, with the archive first and then each input. The
        // quotes keep paths with spaces as single arguments.
        var args = new List<string>
        {
            "a",
            "-tzip",
            $"\"{archive.FullName}\""
        };

        filePathToFile.Select(x => $"\"{x}\"").ForEach(args.Add);

        processStartInfo.Arguments = args.JoinStrings(" ");

        ProcessHelper.RunCmd(processStartInfo);

        // FileInfo caches its state from before the process ran, so without this Exists and Length
        // would be stale.
        archive.Refresh();
        
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive file was not created: {archive}");
        }

        Log.Info($"Created archive [{archive} size: {archive.Length}]");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extracting archive {arguments}...");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory does not exist yet, creating: {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }

        var processStartInfo = PrepareProcessStartInfo();
        // The -y switch answers yes to overwrite prompts; otherwise an empty entry is joined in.
        var args = new List<string>
        {
            "x",
            $"\"{arguments.Archive.FullName}\"",
            $"-o\"{arguments.OutputDirectory.FullName}\"",
            arguments.OverwriteAll ? "-y" : string.Empty
        };
        processStartInfo.Arguments = args.JoinStrings(" ");

        ProcessHelper.RunCmd(processStartInfo);

        // Lists only top-level files, including any that were already there before extraction.
        Log.Info($"Extracted files:\n{arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n")}");
    }

    private static ProcessStartInfo PrepareProcessStartInfo()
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
