/*
 * Wraps an external archiving executable that sits in the application's base directory, with one
 * method that adds files to an archive and another that extracts one. Each operation starts from
 * the same hidden, windowless process setup, fills in an argument list from resource strings,
 * joins it into one command line and hands it to RunCmd. Adding removes duplicate paths and
 * afterwards checks that the archive exists. Extracting first creates the output directory if it
 * is missing and afterwards logs the files it finds there.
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
    /// Resolved once when the type is initialized, so every call launches the same executable under
    /// the base directory.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, global::StringResources.GetString(7039));

    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo targetArchive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"{global::StringResources.GetString(15450)}{targetArchive}{global::StringResources.GetString(15482)}{files.Select(x => $"{global::StringResources.GetString(7006)}{x.Name}{global::StringResources.GetString(7043)}{x.Length}{global::StringResources.GetString(7052)}").JoinStrings(global::StringResources.GetString(15475))}");
        // Duplicate full paths collapse here, so two entries for the same file are passed only
        // once.
        var allFilesPaths = files.Select(x => x.FullName).ToHashSet();
        if (allFilesPaths.Count != files.Count)
        {
            Log.Warn($"{global::StringResources.GetString(15567)}{files.Select(x => x.FullName)}");
        }
        var startInfo = AsStartInfo(SevenZipExecutablePath);
        var args = new List<string>
        {
            global::StringResources.GetString(13081),
            global::StringResources.GetString(13104),
            $"{global::StringResources.GetString(13193)}{targetArchive.FullName}{global::StringResources.GetString(13193)}"
        };
        // Unique paths are appended after the fixed arguments, each wrapped in the same resource
        // string on both sides.
        allFilesPaths.Select(x => $"{global::StringResources.GetString(7201)}{x}{global::StringResources.GetString(7201)}").ForEach(args.Add);
        startInfo.Arguments = args.JoinStrings(global::StringResources.GetString(13242));
        startInfo.RunCmd();
        // FileInfo caches Exists and Length, so without Refresh a missing or newly written archive
        // would be reported from stale state.
        targetArchive.Refresh();
        if (!targetArchive.Exists)
        {
            throw new FileNotFoundException($"{global::StringResources.GetString(12634)}{targetArchive}{global::StringResources.GetString(12660)}");
        }
        Log.Info($"{global::StringResources.GetString(12731)}{targetArchive}{global::StringResources.GetString(11152)}{targetArchive.Length}{global::StringResources.GetString(9104)}");
    }

    public void ExtractArchive(FileInfo targetArchive, DirectoryInfo outputDirectory)
    {
        // Packs the archive and directory into SevenZipExtractArguments and delegates to the
        // overload below.
        ExtractArchive(new SevenZipExtractArguments(targetArchive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"{global::StringResources.GetString(10037)}{args}");
        // The target directory is created before the process starts, so extraction gets an
        // existing destination.
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"{global::StringResources.GetString(10053)}{args.OutputDirectory}");
            args.OutputDirectory.Create();
        }
        var startInfo = AsStartInfo(SevenZipExecutablePath);
        var processArgs = new List<string>
        {
            global::StringResources.GetString(10232),
            $"{global::StringResources.GetString(10234)}{args.Archive.FullName}{global::StringResources.GetString(10234)}",
            $"{global::StringResources.GetString(9737)}{args.OutputDirectory.FullName}{global::StringResources.GetString(10234)}",
            args.OverwriteAll ? global::StringResources.GetString(9298) : string.Empty
        };
        startInfo.Arguments = processArgs.JoinStrings(global::StringResources.GetString(9340));
        startInfo.RunCmd();
        // EnumerateFiles without options lists only top-level files, so files extracted into
        // subdirectories do not appear in this log.
        Log.Info($"{global::StringResources.GetString(9350)}{args.OutputDirectory.EnumerateFiles().Select(x => $"{global::StringResources.GetString(7006)}{x.Name}{global::StringResources.GetString(7043)}{x.Length}{global::StringResources.GetString(7052)}").JoinStrings(global::StringResources.GetString(9446))}");
    }

    /// <summary>
    /// Redirecting both output streams lets the process output be captured rather than shown.
    /// </summary>
    private static ProcessStartInfo AsStartInfo(
        string value)
    {
        return new ProcessStartInfo(value)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
