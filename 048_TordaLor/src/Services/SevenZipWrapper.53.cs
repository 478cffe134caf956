/*
 * Wraps the 7z.exe that sits in the application's base directory, for archiving and extracting.
 * Each operation builds a 7-Zip command line, puts it on a fresh ProcessStartInfo with a hidden
 * window and redirected output, and hands it to ProcessHelper.RunCmd. Results are checked or
 * logged only after the process returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog _Log = typeof(SevenZipWrapper).PrepareLogger();
    /// <summary>
    /// Resolved once, when the type is first used, so the executable must live beside the app.
    /// </summary>
    private static readonly string SevenZipPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        _Log.Info($"Compressing to [{archive}] files:\n\t{files.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n\t")}");

        // Duplicate full paths collapse here. For example, three entries with two identical paths
        // give a count of 2 against 3, which logs a warning, and archiving continues with the
        // deduplicated set.
        var uniqueFiles = files.Select(x => x.FullName).ToHashSet();
        if (uniqueFiles.Count != files.Count)
        {
            _Log.Warn($"Were not able to deserialize files lsit: {files.Select(x => x.FullName)}");
        }

        var processStartInfo = CreateSevenZipProcessInfo();

        var arguments = new List<string>
        {
            "a",
            "-mx1", // fast compression
            $"\"{archive.FullName}\"", //output file
        };
        // Quoting keeps paths with spaces intact. Argument order follows the hash set, not the
        // input list.
        uniqueFiles.Select(x => $"\"{x}\"").ForEach(arguments.Add);

        processStartInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(processStartInfo);

        // FileInfo caches Exists and Length from before 7z ran, so without a refresh a newly
        // created archive would still look missing.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Error during archiving - archive [{archive}] was not found");
        }

        _Log.Info($"7z process completed (archive [{archive}], {archive.Length} bytes)");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments sevenZipArguments)
    {
        _Log.Info($"Extracting data: {sevenZipArguments}");
        if (!sevenZipArguments.OutputDirectory.Exists)
        {
            _Log.Info($"Creating directory: {sevenZipArguments.OutputDirectory}");
            sevenZipArguments.OutputDirectory.Create();
        }

        var processStartInfo = CreateSevenZipProcessInfo();

        var arguments = new List<string>
        {
            "x", // extract preserving directory structure
            $"\"{sevenZipArguments.Archive.FullName}\"",
            $"-o\"{sevenZipArguments.OutputDirectory.FullName}\"",
            sevenZipArguments.OverwriteAll ? "-aoa" : string.Empty,
        };
        processStartInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(processStartInfo);
        // EnumerateFiles lists only the top level of the output directory, so extracted subfolders
        // are not logged.
        _Log.Info("Extracted files: " + sevenZipArguments.OutputDirectory.EnumerateFiles().Select(x => $"[{x.FullName}]").JoinStrings("\n\t"));
        
    }

    private static ProcessStartInfo CreateSevenZipProcessInfo()
    {
        return new ProcessStartInfo(SevenZipPath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
