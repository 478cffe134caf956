/*
 * Runs the bundled 7-Zip command-line tool as a hidden child process to pack file lists or whole
 * directories into archives and to extract them. Each operation builds a fresh start info from one
 * shared helper, fills in a 7-Zip command line, and hands it to ProcessHelper.RunCmd. After
 * packing, the archive file is re-checked on disk and a missing result becomes an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper2 : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper2).PrepareLogger();
    /// <summary>
    /// Resolved against the application's base directory rather than the current working directory,
    /// so the tool must ship in a Tools subfolder next to the binaries.
    /// </summary>
    private static readonly string ExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tools", "7z.exe");

    public void CreateArchive(FileInfo archiveFile, IReadOnlyList<FileInfo> filesToArchive)
    {
        Log.Info($"Packing 7z archive {archiveFile}, files:\n\t{filesToArchive.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n\t")}");
        // Deduplicating by full path means three requested files, two of them with the same path,
        // pass only two paths to 7-Zip; the duplicate is just logged.
        var distinctFilesPaths = filesToArchive.Select(x => x.FullName).ToHashSet();
        if (distinctFilesPaths.Count != filesToArchive.Count)
        {
            Log.Warn($"Duplicate files in archive request:\n\t{filesToArchive.Select(c => c.FullName).JoinStrings("\n\t")}");
        }
        
        var processInfo = PrepareProcessInfo();
        // Command "a" adds to the archive and -mx0 stores files without compression, whatever the
        // content.
        var arguments = new List<string>
        {
            "a",
            "-mx0",
            $"\"{archiveFile.FullName}\"",
        };
        
        distinctFilesPaths.Select(path => $"\"{path}\"").ForEach(arguments.Add);
        processInfo.Arguments = arguments.JoinStrings(" ");
        
        ProcessHelper.RunCmd(processInfo);
        // FileInfo caches existence and length from before the process ran, so without Refresh the
        // check below could report a stale result.
        archiveFile.Refresh();
        if (!archiveFile.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive {archiveFile} - archive file does not exist after packing");
        }
        Log.Info($"Packed archive: {archiveFile}, size: {archiveFile.Length} bytes");
    }

    public void ExtractArchive(FileInfo archiveFile, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archiveFile, outputDirectory));
    }
    
    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extracting archive with 7z, parameters: {arguments}");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory does not exist, creating {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }

        var processInfo = PrepareProcessInfo();
        var addArgs = new List<string>
        {
            "x",
            $"\"{arguments.Archive.FullName}\"",
            $"-o\"{arguments.OutputDirectory.FullName}\"",
            arguments.OverwriteAll ? "-y" : string.Empty,
        };
        
        processInfo.Arguments = addArgs.JoinStrings(" ");
        ProcessHelper.RunCmd(processInfo);
        // EnumerateFiles lists only top-level files, so extracted subdirectories are not shown in
        // this log line.
        Log.Info("Extracted output directory, items: " + arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("; "));
    }

    public void CreateFromDirectory(DirectoryInfo directoryItem, FileInfo archiveFile, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        Log.Info($"Filling 7-zip archive for {directoryItem.FullName} -> {archiveFile.FullName}");
        if (!directoryItem.Exists)
        {
            throw new DirectoryNotFoundException($"Directory does not exist: {directoryItem.FullName}");
        }
        
        var processInfo = PrepareProcessInfo();
        // Any level not matched, such as SmallestSize, falls back to the middle 7-Zip level 5.
        var compressionLevelString = compressionLevel switch
        {
            CompressionLevel.Fastest => "1",
            CompressionLevel.Optimal => "9",
            CompressionLevel.NoCompression => "0",
            _ => "5",
        };
        var addArgs = new List<string>
        {
            "a",
            $"-mx{compressionLevelString}",
            $"\"{archiveFile.FullName}\"",
            $"\"{Path.Combine(directoryItem.FullName, "*")}\"",
            "-mmt"
        };

        processInfo.Arguments = addArgs.JoinStrings(" ");
        ProcessHelper.RunCmd(processInfo);
        archiveFile.Refresh();
        if (!archiveFile.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive {archiveFile.FullName}");
        }

        Log.Info($"Filled 7-zip archive for {archiveFile.FullName}, size: {archiveFile.Length} bytes");
    }

    /// <summary>
    /// Every call returns a new hidden, windowless start info with both output streams redirected;
    /// callers set Arguments before running it.
    /// </summary>
    private static ProcessStartInfo PrepareProcessInfo()
    {
        return new ProcessStartInfo(ExePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
