/*
 * Creates and extracts archives by running the 7z.exe that sits next to the application. Each
 * operation gets a new hidden, windowless process setup from CreateProcess and builds a
 * space-joined command line. It runs that command through ProcessHelper.RunCmd and then checks or
 * logs the result on disk. Archiving first removes duplicate input paths, and extraction creates
 * the target directory before it runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipArchiver : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipArchiver).PrepareLogger();
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

    public void AddToArchive(FileInfo outputFileName, IReadOnlyList<FileInfo> filesToAdd)
    {
        Log.Info($"Adding {outputFileName} to archive; Files: \n{filesToAdd.Select(x => $"{x.Name} ({x.Length} bytes)").JoinStrings("\n")}");
        var uniqueFiles = filesToAdd.Select(x => x.FullName).ToHashSet();
        // Paths are compared by full name, so two FileInfo objects for the same path count as one.
        // A mismatch only logs a warning, and archiving goes on with the distinct set.
        if (uniqueFiles.Count != filesToAdd.Count)
        {
            Log.Warn($"Duplicate file names are not supported, distinct entries: \n{filesToAdd.Select(x => x.FullName)}");
        }
        var startInfo = CreateProcess();
        var cmdArguments = new List<string>
        {
            "a", $"\"{outputFileName.FullName}\"",
        };
        // Each path is quoted so that spaces survive the join, e.g. a "C:\out.7z" "C:\a b.txt".
        uniqueFiles
           .Select(x => $"\"{x}\"")
           .ForEach(cmdArguments.Add);
        startInfo.Arguments = cmdArguments.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // Refresh re-reads the file state, since Exists could still hold its value from before the
        // process ran. The output file's existence is the only success check.
        outputFileName.Refresh();
        if (!outputFileName.Exists)
        {
            throw new FileNotFoundException($"Failed to archive files into {outputFileName}");
        }
        Log.Info($"Created archive {outputFileName} {outputFileName.Length} bytes");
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
            Log.Info($"Creating output directory {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }
        var startInfo = CreateProcess();
        var cmdArguments = new List<string>
        {
            "x", $"\"{arguments.Archive.FullName}\"", $"-o\"{arguments.OutputDirectory.FullName}\"",
            arguments.OverwriteAll ? "-y" : string.Empty
        };
        startInfo.Arguments = cmdArguments.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // Only files directly in the output directory are listed, not subfolders.
        Log.Info("Output directory: " + arguments.OutputDirectory.EnumerateFiles().Select(x => $"\n\t{x.Name} ({x.Length} bytes)").JoinStrings(""));
    }

    private static ProcessStartInfo CreateProcess() => new(SevenZipExecutablePath)
    {
        WindowStyle = ProcessWindowStyle.Hidden,
        CreateNoWindow = true,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
    };
}
