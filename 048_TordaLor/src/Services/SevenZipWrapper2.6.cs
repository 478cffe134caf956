/*
 * Drives an external archiver executable, found under the application's base directory, to build
 * zip archives from file lists or directory contents and to extract archives. Each public
 * operation gets a fresh ProcessStartInfo from PrepareStartInfo, joins a list of argument tokens
 * with spaces, and hands it to ProcessHelper.RunCmd. After archiving, the output FileInfo is
 * refreshed and checked, so a run that leaves no file raises FileNotFoundException. There is no
 * instance state: only the static logger and executable path are shared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Disposables;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper2 : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper2).PrepareLogger();

    private static readonly string ExecutablePath =
        Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GeneratedNativeResources._7za);

    public SevenZipWrapper2()
    {
    }

    public void CreateArchive(FileInfo outputFile, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Compressing file: {outputFile}, files: {files.Select(x => $"{x.Name} ({x.Length})").JoinStrings(", ")}");

        // Deduplicates by full path, so passing the same file twice still adds it to the archive
        // once; the count comparison below only logs a warning.
        var uniqueFiles = files.Select(w => w.FullName).ToHashSet();
        if (uniqueFiles.Count != files.Count)
            Log.Warn(
                $"Detected duplicated files in archive, check the code\n{files.Select(x => x.FullName).JoinStrings(", ")}");
        var startInfo = PrepareStartInfo();

        var args = new List<string>
        {
            "a",
            "-tzip",
            $"\"{outputFile.FullName}\""
        };

        // Each path is wrapped in quotes so paths containing spaces stay single arguments when
        // joined.
        uniqueFiles
            .Select(c => $"\"{c}\"")
            .ForEach(args.Add);
                
        startInfo.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);

        // FileInfo caches Exists and Length, so it must be refreshed after the external process
        // writes the file.
        outputFile.Refresh();
        if (!outputFile.Exists)
            throw new FileNotFoundException($"File {outputFile} is missing after archiving");

        Log.Info($"Archived \"{outputFile}\" size: {outputFile.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extracting archive: {arguments}");

        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory is missing, creating: {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }
                
        var startInfo = PrepareStartInfo();

        var args = new List<string>
        {
            "x",
            $"\"{arguments.Archive.FullName}\"",
            $"\"-o{arguments.OutputDirectory.FullName}\"",
            arguments.OverwriteAll ? "-y" : string.Empty,
        };

        startInfo.Arguments = args.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);

        // EnumerateFiles lists only top-level files of the output directory, not files in
        // extracted subfolders.
        Log.Info("Archive Content: \n" +
                 arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length})").JoinStrings("\n"));
    }

    public void CreateFromDirectory(DirectoryInfo directory, FileInfo outputFile,
        CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        Log.Info("Compressing directory " + directory.FullName + " to " + outputFile.FullName);

        if (!directory.Exists) throw new DirectoryNotFoundException(@"Archiving directory was not found: " + directory.FullName);

        var startInfo = PrepareStartInfo();

        // CompressionLevel values not listed here map to an empty token, leaving the level to the
        // tool's default.
        var compressionArg = compressionLevel switch
        {
            CompressionLevel.Fastest => "-mx3",
            CompressionLevel.Optimal => "-mx5",
            CompressionLevel.NoCompression => "-mx0",
            _ => "",
        };

        var args = new List<string>
        {
            "a",
            compressionArg,
            @"-tzip",
            "\"" + outputFile.FullName + "\"",
            "\"" + Path.Combine(directory.FullName, "*") + "\"",
            "-w"
        };

        startInfo.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);

        outputFile.Refresh();
        if (!outputFile.Exists)
        {
            throw new FileNotFoundException(@"Failed to archive directory: " + outputFile.FullName);
        }

        Log.Info($"Archived \"{outputFile.FullName}\" size: {outputFile.Length}");
    }

    /// <summary>
    /// A new instance per call keeps Arguments set by one operation from carrying into another.
    /// </summary>
    private static ProcessStartInfo PrepareStartInfo()
    {
        return new ProcessStartInfo(ExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
