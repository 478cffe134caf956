/*
 * Drives the 7za.exe executable from a 7zip folder under the application's base directory, either
 * to pack files into a zip archive or to extract an archive into a directory. Each operation
 * builds a space-joined, quoted argument string and hands a ProcessStartInfo from
 * MakeSevenZipProcess to ProcessHelper.RunCmd. The two-argument ExtractArchive overload only wraps
 * its inputs in SevenZipExtractArguments and delegates.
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

    private static readonly string SevenZipPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7zip", "7za.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> inputFiles)
    {
        Log.Info($"Adding to archive: archive {archive}, files: {inputFiles.Select(x => $"{x.Name} ({x.Length})").JoinStrings(",")}");
        // Duplicates are compared by full path and only warned about; the set means each file
        // reaches 7-Zip once, e.g. three entries with two equal paths become two arguments.
        var uniqueFiles = inputFiles.Select(x => x.FullName).ToHashSet();
        if (uniqueFiles.Count != inputFiles.Count)
        {
            Log.Warn($"Files contains duplicates: {inputFiles.Select(x => x.FullName).JoinStrings(",")}");
        }
        var runProcess = MakeSevenZipProcess();
        var arguments = new List<string>
        {
            "a",
            "-tzip",
            $"\"{archive.FullName}\"",
        };
        // Quoting keeps paths containing spaces as single arguments.
        uniqueFiles
            .Select(x => $"\"{x}\"")
            .ForEach(arguments.Add);
        runProcess.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(runProcess);
        // FileInfo caches Exists and Length, so without Refresh the check would still see the
        // state from before the process ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Could not create zip archive {archive}");
        }

        Log.Info($"Archive {archive} created, size: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }
    
    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($"Extracting from archive: {extractArguments}");
        // The output directory is created before extraction runs.
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory {extractArguments.OutputDirectory} does not exist, going to create");
            extractArguments.OutputDirectory.Create();
        }
        
        var runProcess = MakeSevenZipProcess();
        var arguments = new List<string>
        {
            "x",
            $"\"{extractArguments.Archive.FullName}\"",
            $"-o\"{extractArguments.OutputDirectory.FullName}\"",
            extractArguments.OverwriteAll ? "-aoa" : string.Empty,
        };
        runProcess.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(runProcess);
        // EnumerateFiles lists only top-level files of the output directory, not files in its
        // subfolders.
        Log.Info("Extracted zip archive:\n" + extractArguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length})").JoinStrings("\n\t"));
    }

    private static ProcessStartInfo MakeSevenZipProcess()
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
