/*
 * Builds command lines for a 7za.exe found beside the application and hands them to RunCmd to
 * create 7z archives or extract them. Both operations take a hidden-window start info with
 * redirected output from CreateStartInfo, fill in its Arguments, then run it. Adding checks
 * afterward that the archive file exists. Extraction creates the output directory first and logs
 * the files found there.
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
    /// Resolved once against the application's base directory rather than the working directory, so
    /// the executable must sit beside the application binaries.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7za.exe");

    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding files to archive {archive}:\n{files.Select(file => $"-{file.Name} ({file.Length}b)").JoinStrings("\n")}");
        // Duplicates collapse in this set, so each file is passed once even when the list repeats
        // it; three entries with one repeated give Count 2 and trigger the warning.
        var uniquePaths = files.Select(file => file.FullName).ToHashSet();
        if (uniquePaths.Count != files.Count)
        {
            Log.Warn($"Duplicated file in incoming collection:\n{files.Select(file => file.FullName).JoinStrings("\n")}");
        }
        var startInfo = CreateStartInfo();
        var arguments = new List<string> { "a", "-t7z", $"\"{archive.FullName}\"" };
        // Each path is quoted so that spaces inside it do not split it into separate arguments.
        uniquePaths.Select(path => $"\"{path}\"").ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(" ");
        startInfo.RunCmd();
        // FileInfo caches its state; without Refresh, Exists and Length would still describe the
        // archive as it was before the run.
        archive.Refresh();
        if (!archive.Exists)
        {
            var message = $"File not found after compressing, zipFile {archive}";
            throw new FileNotFoundException(message);
        }
        Log.Info($"Finished compressing {archive}, size: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($"Unzipping using 7za wrapper: {extractArguments}");
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"Creating directroy {extractArguments.OutputDirectory}");
            extractArguments.OutputDirectory.Create();
        }
        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            "x",
            "\"" + extractArguments.Archive.FullName + "\"",
            "-o\"" + extractArguments.OutputDirectory.FullName + "\"",
            extractArguments.OverwriteAll ? "-aoa" : string.Empty
        };
        startInfo.Arguments = arguments.JoinStrings(" ");
        startInfo.RunCmd();
        // EnumerateFiles lists only the directory's top-level files, not those in subfolders.
        Log.Info("Unzipped folder: " + extractArguments.OutputDirectory.EnumerateFiles().Select(file => $"-{file.Name} ({file.Length}b)").JoinStrings(" "));
    }

    private static ProcessStartInfo CreateStartInfo()
    {
        var startInfo = new ProcessStartInfo(SevenZipExecutablePath);
        startInfo.WindowStyle = ProcessWindowStyle.Hidden;
        startInfo.CreateNoWindow = true;
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;
        return startInfo;
    }
}
