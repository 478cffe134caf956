/*
 * Runs the bundled 7za.exe tool as a hidden child process to compress files into an archive or
 * extract one into a directory. Both operations build an argument list, join it with spaces into a
 * start info from the shared helper, and pass it to ProcessHelper.RunCmd. Compression then checks
 * that the archive exists, while extraction creates the output directory first and logs its files
 * afterwards.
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
    /// <summary>
    /// Resolved against the application's base directory, so it does not depend on the current
    /// working directory.
    /// </summary>
    private static readonly string SevenZipExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"SevenZip\7za.exe");
        
    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Compressing {archive} with {files.Select(x => $"{x.Name} ({x.Length})").JoinStrings(", ")}");
        // The set drops repeated paths, so each file is passed to 7-Zip once; for example, three
        // entries with one repeat give two file arguments.
        var fileNames = files.Select(x => x.FullName).ToHashSet();
        if (fileNames.Count != files.Count)
        {
            Log.Warn($"Duplicate files detected: {files.Select(x => x.FullName)}");
        }
        var startInfo = PrepareSevenZipStartInfo();
        var arguments = new List<string>(14)
        {
            "a",
            $"-mx=5",
            $"\"{archive.FullName}\"",
        };

        // Each path is quoted so that spaces inside it are not split into separate arguments.
        fileNames
            .Select(x => $"\"{x}\"")
            .ForEach(arguments.Add);
            
        startInfo.Arguments = arguments.JoinStrings(" ");
            
        ProcessHelper.RunCmd(startInfo);

        // FileInfo caches Exists and Length from before the process ran, so it must be refreshed
        // before checking.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive {archive}, file does not exist after compression");
        }

        Log.Info($"Successfully compressed {archive}, size: {archive.Length} bytes");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments sevenZipExtractArguments)
    {
        Log.Info($"Extracting {sevenZipExtractArguments}");
        if (!sevenZipExtractArguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory doesnt exist, creating {sevenZipExtractArguments.OutputDirectory}");
            sevenZipExtractArguments.OutputDirectory.Create();  
        }
            
        var startInfo = PrepareSevenZipStartInfo();
        var arguments = new List<string>(14)
        {
            "x",
            $"\"{sevenZipExtractArguments.Archive.FullName}\"",
            $"-o\"{sevenZipExtractArguments.OutputDirectory.FullName}\"",
            sevenZipExtractArguments.OverwriteAll ? "-aoa" : string.Empty,
        };
            
        startInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // EnumerateFiles lists only top-level files, not those in extracted subdirectories.
        Log.Info($"Directory output files:\n{sevenZipExtractArguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length})").JoinStrings("\n")}");
    }

    private static ProcessStartInfo PrepareSevenZipStartInfo()
    {
        return new ProcessStartInfo(SevenZipExePath) {WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true};
    }
}
