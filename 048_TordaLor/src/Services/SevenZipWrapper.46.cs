/*
 * Drives the 7z.exe found in the application's base directory to create and unpack archives. Each
 * public method builds a 7-Zip command line, runs it through ProcessHelper.RunCmd with a hidden
 * window and redirected output, and then logs or checks the result on disk. Adding deduplicates
 * the input paths and, once the command returns, fails with FileNotFoundException if the archive
 * is absent.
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
    /// Resolved beside the running application, not through the PATH search.
    /// </summary>
    private static readonly string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"7z.exe");
        
    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> source)
    {
        Log.Info($"Adding to archive \"{archive}\": {source.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(";")}");
        // Deduplicates by full path, so two FileInfo objects for the same file give a set of 1
        // against a source count of 2, which triggers the warning.
        var normalizedPaths = source
            .Select(x => x.FullName)
            .ToHashSet();
        if (normalizedPaths.Count != source.Count)
        {
            Log.Warn($"Non-unique items detected: {source.Select(x => x.FullName)}");
        }
        var startInfo = GetDefaultSevenZipProcessInfo();
        var args = new List<string>
        {
            "a",
            "-mx=9",
            $"\"{archive.FullName}\"",
        };
        // Quoting each path keeps paths containing spaces as single arguments.
        normalizedPaths.Select(x => $"\"{x}\"").ForEach(args.Add);
        startInfo.Arguments = args.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length from when it was first queried, so without refreshing,
        // a newly created archive could still read as missing.
        archive.Refresh();
        if (!archive.Exists)
        {
            var exc = new FileNotFoundException($"Archive not found: {archive}");
            throw exc;
        }
        Log.Info($"Archived to \"{archive}\", archive size: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"Extracting 7z archive: {args}");
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"Output directory does not exist, creating for: {args.OutputDirectory}");
            args.OutputDirectory.Create();
        }
        var startInfo = GetDefaultSevenZipProcessInfo();
        var processArgs = new List<string>
        {
            "x",
            $"\"{args.Archive.FullName}\"",
            $"-o\"{args.OutputDirectory.FullName}\"",
            args.OverwriteAll ? "-y" : string.Empty,
        };
        startInfo.Arguments = processArgs.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // EnumerateFiles lists only top-level files, so anything extracted into subfolders is not
        // logged.
        Log.Info("Successfully extracted:\n" + args.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n"));
    }
        
    private static ProcessStartInfo GetDefaultSevenZipProcessInfo()
    {
        var startInfo = new ProcessStartInfo(path)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        return startInfo;
    }
}
