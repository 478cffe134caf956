/*
 * Drives the 7z.exe tool bundled under the application's Data folder to build and unpack archives.
 * Each public method gets hidden-window start info, joins its arguments into one space-separated
 * string with quoted paths, and passes it to ProcessHelper.RunCmd. Both creating methods then
 * refresh the output FileInfo and throw if no file exists. Calls share no state beyond the static
 * logger and executable path.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using PInvoke;
using PInvoke.SafeHandles;
using System.IO.Compression;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
    /// <summary>
    /// Resolved against the application base directory, so the current working directory does not
    /// affect where the tool is found.
    /// </summary>
    private static readonly string Executable = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Data\7z.exe");

    private static ProcessStartInfo GetStartInfo()
    {
        return new ProcessStartInfo(Executable) {WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true};
    }

    public void CreateArchive(FileInfo outputFile, IReadOnlyList<FileInfo> files)
    {

        Log.Info($"Creating archive {outputFile} with following files: {files.Select(x => $"{x.Name} - {x.Length}b").JoinStrings("\n\t")}");
        // The default HashSet compares paths case-sensitively, so two entries with the same full
        // path collapse to one, but paths differing only in case stay separate. Example: three
        // FileInfos where two share a path give a set of 2, which triggers the warning.
        var uniqueFiles = files.Select(x => x.FullName).ToHashSet();
        if (uniqueFiles.Count != files.Count)
        {
            Log.Warn($"Duplicate files were found, unique files to archive: \n\t{files.Select(x => x.FullName).JoinStrings()}");
        }
             
        // Any existing archive is removed first because the 7z "a" command adds to an existing
        // archive instead of replacing it.
        if (File.Exists(outputFile.FullName))
        {
            outputFile.Delete();
        }
        var startInfo = GetStartInfo();
        var argumentList = new List<string>
        {
            "a",
            "-t7z",
            $@"""{outputFile.FullName}""",
        };
            
        // Each path is wrapped in double quotes so paths with spaces stay one argument.
        uniqueFiles.Select(x => $@"""{x}""").ForEach(argumentList.Add);
            
        startInfo.Arguments = argumentList.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length from before the command, so it must be refreshed
        // before the check and the size log.
        outputFile.Refresh();
        if (!outputFile.Exists)
        {
            throw new FileNotFoundException($"File {outputFile} was unexpectedly not found after running the command");
        }
        Log.Info($"Created archive {outputFile} - {outputFile.Length}b");

    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }
    
    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extracting archive with args: {arguments}");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }

        var startInfo = GetStartInfo();
        var argumentList = new List<string>
        {
            "x",
            $@"""{arguments.Archive.FullName}""",
            $@"-o""{arguments.OutputDirectory.FullName}""",
            arguments.OverwriteAll ? "-y" : string.Empty
        };
        startInfo.Arguments = argumentList.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // Only top-level files are listed, and files already in the directory before extraction
        // are listed too.
        Log.Info("Extracted files: " + arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} - {x.Length}b").JoinStrings("\n\t"));
    }

    public void CreateFromDirectory(DirectoryInfo directory, FileInfo outputFile, CompressionLevel compression = CompressionLevel.NoCompression)
    {
        Log.Info($"Creating archive from [{directory.FullName}] directory to {outputFile.FullName}");
        if (!directory.Exists)
        {
            throw new DirectoryNotFoundException("Directory does not exist: " + directory.FullName);
        }

        var startInfo = GetStartInfo();
        // Any level not matched above falls back to -mx0, the same as no compression.
        var compressionValue = compression switch
        {
            CompressionLevel.Fastest => "-mx3",
            CompressionLevel.Optimal => "-mx7",
            CompressionLevel.NoCompression => "-mx0",
            _ => "-mx0",
        };
        var arguments = new List<string>
        {
            "a",
            compressionValue,
            $@"""{outputFile.FullName}""",
            $@"""{Path.Combine(directory.FullName, "*")}""",
            "-r"
        };
        startInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        outputFile.Refresh();
        if (!outputFile.Exists)
        {
            throw new FileNotFoundException("Failed to create destination archive : " + outputFile.FullName);
        }
        Log.Info($"Created archive: {outputFile.FullName} - {outputFile.Length}b");
    }
}
