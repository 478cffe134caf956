/*
 * Drives a 7z.exe stored in a "7z" folder under the application base directory to create and
 * extract 7z archives. Each operation builds its process settings from GetBaseProcessInfo, joins
 * the switches and quoted paths into one command line, and runs it through ProcessHelper.RunCmd.
 * The two-argument ExtractArchive overload forwards to the overload that takes
 * SevenZipExtractArguments.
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

    private static readonly string SevenZExeFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"7z\7z.exe");

    public void AddToArchive(FileInfo archiveFile, IReadOnlyList<FileInfo> filesToAdd)
    {
        Log.Info($"Compressing {archiveFile}... {filesToAdd.Select(x => $"{x.Name} ({x.Length})").JoinStrings()}");

        // Collecting full paths into a set means a file listed twice is passed to 7z only once;
        // the warning just reports that duplicates were dropped.
        var uniqueFilesNames = filesToAdd.Select(x => x.FullName).ToHashSet();
        if (uniqueFilesNames.Count != filesToAdd.Count)
        {
            Log.Warn($"Some of the files are not unique: {filesToAdd.Select(x => x.FullName)}");
        }

        var startInfo = GetBaseProcessInfo();
        var arguments = new List<string>
        {
            "a",
            "-t7z",
            $"\"{archiveFile.FullName}\"",
        };
        // Each path is wrapped in double quotes so that paths containing spaces reach 7z as a
        // single argument.
        uniqueFilesNames.Select(x => $"\"{x}\"").ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);

        // FileInfo caches Exists and Length, so without Refresh the check below would still see
        // the state from before 7z ran.
        archiveFile.Refresh();
        if (!archiveFile.Exists)
        {
            throw new FileNotFoundException($"Archive hasn't been created {archiveFile}");
        }

        Log.Info($"Created archive {archiveFile}, length: {archiveFile.Length} bytes");
    }

    public void ExtractArchive(FileInfo archiveFile, DirectoryInfo dataDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archiveFile, dataDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extracting archive {arguments}");

        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }

        var startInfo = GetBaseProcessInfo();
        var argumentsList = new List<string>
        {
            "x",
            $"\"{arguments.Archive.FullName}\"",
            $"-o\"{arguments.OutputDirectory.FullName}\"",
            arguments.OverwriteAll ? "-y" : string.Empty,
        };
        startInfo.Arguments = argumentsList.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // EnumerateFiles lists only the top level of the output directory, so files extracted into
        // subfolders are left out of this log line.
        Log.Info("Files extracted: " + arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length})").JoinStrings());
    }

    private static ProcessStartInfo GetBaseProcessInfo()
    {
        var startInfo = new ProcessStartInfo(SevenZExeFilePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        return startInfo;
    }
}
