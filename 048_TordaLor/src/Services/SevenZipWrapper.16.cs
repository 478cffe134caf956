/*
 * Runs a bundled 7-Zip console executable as a hidden child process, either to pack files into an
 * archive or to unpack an archive into a directory. Both operations get a ProcessStartInfo from
 * the same factory, join their arguments into one space-separated line with quoted paths, and pass
 * it to ProcessHelper.RunCmd. Packing then checks that the archive file now exists. Unpacking
 * creates the target directory first and logs the top-level files it ends up with.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

    /// <summary>
    /// Resolved once, relative to the application's base directory rather than the current working
    /// directory.
    /// </summary>
    private static readonly string ExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Native\7zip\7za.exe");

    public void AddToArchive(FileInfo outputFile, IReadOnlyList<FileInfo> filesToPack)
    {
        Log.Info($"Adding files to archive {outputFile}. Files: {filesToPack.Select(x => $"{x.Name} (size: {x.Length})").JoinStrings(";")}");
        // This set holds the distinct full paths that are actually packed, so three entries where
        // two share a path produce two path arguments.
        var invalidPaths = filesToPack.Select(x => x.FullName).ToHashSet();
        if (invalidPaths.Count != filesToPack.Count)
        {
            Log.Warn($"Duplicated paths were detected and removed:\n{filesToPack.Select(x => x.FullName).JoinStrings("\n")}");
        }
        var processStartInfo = CreateProcessStartInfo();
        List<string> arguments = new()
        {
            "a",
            "-r",
            $"\"{outputFile.FullName}\"",
        };
        // Quoting each path keeps paths that contain spaces from being split into several
        // arguments.
        invalidPaths.Select(x => $"\"{x}\"").ForEach(x => arguments.Add(x));
        
        processStartInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(processStartInfo);
        // FileInfo caches Exists and Length, so without Refresh the check and the size log could
        // reflect the file's state from before the run.
        outputFile.Refresh();
        if (!outputFile.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive file {outputFile}, file does not exist after call to native API");
        }
        Log.Info($"Added files to archive {outputFile} (size {outputFile.Length})");
    }

    public void ExtractArchive(FileInfo archivePath, DirectoryInfo outputPath)
    {
        ExtractArchive(new SevenZipExtractArguments(archivePath, outputPath));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extracting files from archive {arguments}");

        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory does not exist, creating: {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }

        var processStartInfo = CreateProcessStartInfo();

        List<string> args = new()
        {
            "x",
            $"\"{arguments.Archive.FullName}\"",
            $"-o\"{arguments.OutputDirectory.FullName}\"",
            arguments.OverwriteAll ? "-y" : string.Empty,
        };
        processStartInfo.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(processStartInfo);
        // EnumerateFiles lists only the directory's top level, so files extracted into subfolders
        // are not logged.
        Log.Info("Extracted archive, files:\n" + arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} (size: {x.Length})").JoinStrings("\n"));
    }

    private static ProcessStartInfo CreateProcessStartInfo()
    {
        return new ProcessStartInfo(ExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
