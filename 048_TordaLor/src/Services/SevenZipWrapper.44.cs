/*
 * Runs an external archiver executable from the application's base directory, building its command
 * line from resource strings. Adding files removes duplicate paths, runs the tool, then checks
 * that the archive file now exists. Extracting creates the output directory if needed, runs the
 * tool, then logs the files found in that directory. Both operations get a fresh process setup
 * from CreateStartInfo, hand it to ProcessHelper.RunCmd, and log before and after the run.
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
    /// The path is resolved once, when the type is initialised, and its existence is not checked
    /// here.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringResources.GetString(987));

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"{StringResources.GetString(9102)}{archive}{StringResources.GetString(9349)}{files.Select(static file => $"{file.Name}{StringResources.GetString(8291)}{file.Length}{StringResources.GetString(12287)}").JoinStrings(StringResources.GetString(9362))}");
        // Duplicate full paths collapse in the set, so three inputs with two identical paths give
        // a Count of 2. That mismatch triggers the warning, and the archive then receives each
        // path only once.
        var fileNames = files.Select(static file => file.FullName).ToHashSet();
        if (fileNames.Count != files.Count)
        {
            Log.Warn($"{StringResources.GetString(9361)}{files.Select(static file => file.FullName).JoinStrings(StringResources.GetString(9362))}");
        }

        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            StringResources.GetString(9404),
            StringResources.GetString(9307),
            StringResources.GetString(9309) + archive.FullName + StringResources.GetString(9309),
        };
        // Each path is wrapped in the same resource string on both sides and appended in the set's
        // order.
        fileNames.Select(static fileName => StringResources.GetString(8620) + fileName + StringResources.GetString(8620)).ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(StringResources.GetString(9315));

        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length from earlier reads, so without Refresh a newly created
        // archive could still read as missing.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"{StringResources.GetString(15352)}{archive}{StringResources.GetString(9313)}");
        }

        Log.Info($"{StringResources.GetString(15189)}{archive}{StringResources.GetString(15120)}{archive.Length}{StringResources.GetString(15138)}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"{StringResources.GetString(13146)}{args}");
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"{StringResources.GetString(682)}{args.OutputDirectory}");
            args.OutputDirectory.Create();
        }

        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            StringResources.GetString(577),
            $"{StringResources.GetString(583)}{args.Archive.FullName}{StringResources.GetString(583)}",
            $"{StringResources.GetString(581)}{args.OutputDirectory.FullName}{StringResources.GetString(583)}",
            args.OverwriteAll ? StringResources.GetString(599) : string.Empty,
        };
        startInfo.Arguments = arguments.JoinStrings(StringResources.GetString(600));

        ProcessHelper.RunCmd(startInfo);
        // EnumerateFiles lists only the top level, so files in subdirectories are left out. Files
        // that were already in the directory are included.
        Log.Info($"{StringResources.GetString(606)}{args.OutputDirectory.EnumerateFiles().Select(static file => $"{file.Name}{StringResources.GetString(8462)}{file.Length}{StringResources.GetString(8449)}").JoinStrings(StringResources.GetString(522))}");
    }

    /// <summary>
    /// Each call returns a new instance, so the Arguments set by one operation never carry over to
    /// the next.
    /// </summary>
    private static ProcessStartInfo CreateStartInfo()
    {
        return new ProcessStartInfo(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
