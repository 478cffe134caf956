/*
 * Drives the bundled 7za.exe command-line tool to build archives from a file list or a whole
 * directory, and to extract archives. Each public method assembles a list of quoted 7z arguments
 * and joins it into one string. It sets that string on a start info from the shared factory and
 * passes it to ProcessHelper.RunCmd. Both creation methods delete any existing archive before the
 * run so 7z writes a fresh file instead of adding to an old one. Afterwards they refresh the
 * FileInfo and throw FileNotFoundException if no archive appeared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using ByteSizeLib;

namespace TordaLor.Services;

internal sealed class SevenZipProcessWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipProcessWrapper).PrepareLogger();
    /// <summary>
    /// The executable is resolved against the application base directory, not the working
    /// directory, so the Resources folder must sit next to the application.
    /// </summary>
    private static readonly string SevenZaLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources\7za.exe");

    public void AddToArchive(FileInfo archiveFileInfo, IReadOnlyList<FileInfo> sourceFiles)
    {
            Log.Info($"Creating new 7z({archiveFileInfo}) with files: {sourceFiles.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(", ")}");

        // Compares distinct full paths with the list length; e.g. three entries where two name the
        // same file give 2 versus 3, which only logs a warning.
        var distinctPathsCount = sourceFiles.Select(x => x.FullName).ToHashSet().Count;
        if (distinctPathsCount != sourceFiles.Count)
        {
            Log.Warn($"Some of provided paths are duplicated(source files: {sourceFiles.Select(x => x.FullName)})");
        }
            
        var processStartInfo = CreateSevenZaProcessStartInfo();

        var arguments = new List<string>
        {
            "a", // add to archive
            "-mx0", // no compression
            '"' + archiveFileInfo.FullName + '"',
        };
        // Duplicates are dropped again here so each path reaches 7z once, and every path is quoted
        // so spaces survive in the single argument string.
        sourceFiles.Select(x => x.FullName).ToHashSet().Select(x => $"\"{x}\"").ForEach(arguments.Add);

        processStartInfo.Arguments = string.Join(" ", arguments);

        // Refresh is needed because FileInfo caches Exists; deleting first stops the "a" command
        // from appending to a previous archive.
        archiveFileInfo.Refresh();
        if (archiveFileInfo.Exists)
        {
            archiveFileInfo.Delete();
        }

        ProcessHelper.RunCmd(processStartInfo);

        // Refresh again so the check sees the file 7z has just written rather than the cached
        // state from before the delete.
        archiveFileInfo.Refresh();
        if (!archiveFileInfo.Exists)
        {
            throw new FileNotFoundException($"Cannot find archive file after 7z call {archiveFileInfo}");
        }

        Log.Info($"Archive created - {archiveFileInfo}, size: {archiveFileInfo.Length}");
    }

    public void ExtractArchive(FileInfo archiveFileInfo, DirectoryInfo outputDirectory)
    {
        // Wraps the two values in SevenZipExtractArguments and delegates to the overload below.
        ExtractArchive(new SevenZipExtractArguments(archiveFileInfo, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($"Extracting archive: {extractArguments}");
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory doesn't exist, creating new one: {extractArguments.OutputDirectory}");
            extractArguments.OutputDirectory.Create();
        }
        var processStartInfo = CreateSevenZaProcessStartInfo();

        var arguments = new List<string>
        {
            "x", // extract with full paths
            '"' + extractArguments.Archive.FullName + '"',
            @"-o" + '"' + extractArguments.OutputDirectory.FullName + '"',
            extractArguments.OverwriteAll ? "-aoa" : string.Empty
        };

        processStartInfo.Arguments = string.Join(" ", arguments);

        ProcessHelper.RunCmd(processStartInfo);

        // Lists only files directly in the output directory; files extracted into subfolders are
        // not shown.
        Log.Info("Results: \r\n" + extractArguments.OutputDirectory.EnumerateFiles().Select(x => $"Name: {x.Name}, Size: {x.Length}").JoinStrings("\r\n"));
    }

    public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo archiveFileInfo, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        Log.Info($"Extracting archive: {sourceDirectory.FullName} -> {archiveFileInfo.FullName}");
        if (!sourceDirectory.Exists)
        {
            throw new DirectoryNotFoundException($"Cannot find source directory: {sourceDirectory.FullName}");
        }

        archiveFileInfo.Refresh();
        if (archiveFileInfo.Exists)
        {
            archiveFileInfo.Delete();
        }

        var processStartInfo = CreateSevenZaProcessStartInfo();
        string arg;
        // Maps the .NET level to a 7z level: Fastest gives 1, Optimal gives 9 and NoCompression
        // gives 0. Any other value also falls back to 9.
        switch (compressionLevel)
        {
            case CompressionLevel.Fastest: { arg = "-mx1"; break; }
            case CompressionLevel.Optimal: { arg = "-mx9"; break; }
            case CompressionLevel.NoCompression: { arg = "-mx0"; break; }
            default: { arg = "-mx9"; break; }
        }

        var arguments = new List<string>
        {
            "a", // add to archive
            arg, // compression level
            '"' + archiveFileInfo.FullName + '"',
            '"' + Path.Combine(sourceDirectory.FullName, "*") + '"',
            @"-mmt8", // multithreading
        };

        processStartInfo.Arguments = string.Join(" ", arguments);

        ProcessHelper.RunCmd(processStartInfo);

        archiveFileInfo.Refresh();
        if (!archiveFileInfo.Exists)
        {
            throw new FileNotFoundException($"Cannot find archive file after 7z call: {archiveFileInfo.FullName}");
        }

        Log.Info($"Archive created - {archiveFileInfo.FullName}, size: {archiveFileInfo.Length}");
    }

    /// <summary>
    /// Each call builds a new start info with no visible window, and both stdout and stderr are
    /// redirected so the process output can be read by whatever runs it.
    /// </summary>
    private static ProcessStartInfo CreateSevenZaProcessStartInfo()
    {
        return new ProcessStartInfo(SevenZaLocation)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
