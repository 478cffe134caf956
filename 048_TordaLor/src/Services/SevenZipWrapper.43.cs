/*
 * Runs an external archiver executable that sits in the application's base directory, building its
 * command-line arguments from resource strings and running them through ProcessHelper.RunCmd.
 * Adding builds a command from the output path and every distinct input path, then checks that the
 * output file now exists. Extraction creates the target directory if needed, runs the command, and
 * logs the top-level files found afterwards. Both operations get their process settings from
 * PrepareProcessStartInfo.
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
    /// Resolved once, when the type is initialized, by joining the base directory with a file name
    /// held in a resource string.
    /// </summary>
    private static readonly string ExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceStrings.GetString(35689));

    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo outputFileName, IReadOnlyList<FileInfo> filesToAdd)
    {
        var log = Log;
        log.Info($"{ResourceStrings.GetString(37477)}{outputFileName}{ResourceStrings.GetString(37400)}{filesToAdd.Select(x => $"{x.Name}{ResourceStrings.GetString(37517)}{x.Length}{ResourceStrings.GetString(37488)}").JoinStrings(ResourceStrings.GetString(37512))}");
        // The set drops repeated full paths, so three inputs with two equal paths give a count of
        // 2 against 3; a warning is logged and the path is passed only once.
        var files = filesToAdd.Select(x => x.FullName).ToHashSet();
        if (files.Count != filesToAdd.Count)
        {
            log.Warn($"{ResourceStrings.GetString(37536)}{filesToAdd.Select(x => x.FullName)}");
        }

        var procStart = PrepareProcessStartInfo();
        var archiveAddCmd = new List<string> { ResourceStrings.GetString(39494), ResourceStrings.GetString(39498), ResourceStrings.GetString(39436) + outputFileName.FullName + ResourceStrings.GetString(39436) };
        // Each path is wrapped on both sides by the same resource string before it is appended.
        files.Select(x => ResourceStrings.GetString(40256) + x + ResourceStrings.GetString(40256)).ForEach(archiveAddCmd.Add);
        procStart.Arguments = archiveAddCmd.JoinStrings(ResourceStrings.GetString(39451));
        ProcessHelper.RunCmd(procStart);
        // FileInfo caches Exists and Length, so without Refresh a file just written by the process
        // could read as missing and the logged size would be stale.
        outputFileName.Refresh();
        if (!outputFileName.Exists)
        {
            var msg = $"{ResourceStrings.GetString(33537)}{outputFileName}{ResourceStrings.GetString(33576)}";
            throw new FileNotFoundException(msg);
        }

        log.Info($"{ResourceStrings.GetString(33748)}{outputFileName}{ResourceStrings.GetString(33780)}{outputFileName.Length}{ResourceStrings.GetString(36047)}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        // Packs the two values into SevenZipExtractArguments and uses the main overload.
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"{ResourceStrings.GetString(35994)}{arguments}");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"{ResourceStrings.GetString(36026)}{arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }

        var procStart = PrepareProcessStartInfo();
        // When OverwriteAll is false the last entry is an empty string, which is still joined and
        // leaves a trailing separator.
        var extractCmd = new List<string> { ResourceStrings.GetString(36689), ResourceStrings.GetString(36703) + arguments.Archive.FullName + ResourceStrings.GetString(36703), ResourceStrings.GetString(36735) + arguments.OutputDirectory.FullName + ResourceStrings.GetString(36703), arguments.OverwriteAll ? ResourceStrings.GetString(36731) : string.Empty };
        procStart.Arguments = extractCmd.JoinStrings(ResourceStrings.GetString(36612));
        ProcessHelper.RunCmd(procStart);
        // EnumerateFiles lists only files directly in the output directory, not files in its
        // subdirectories.
        Log.Info(ResourceStrings.GetString(36641) + arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name}{ResourceStrings.GetString(40216)}{x.Length}{ResourceStrings.GetString(40221)}").JoinStrings(ResourceStrings.GetString(34896)));
    }

    /// <summary>
    /// Returns a new instance on each call, so Arguments set by one operation never carry over to
    /// another.
    /// </summary>
    private static ProcessStartInfo PrepareProcessStartInfo()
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
