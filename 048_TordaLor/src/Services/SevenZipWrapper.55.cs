/*
 * Drives a bundled 7za.exe, found under the application's base directory, to add files to an
 * archive or extract one. Each operation builds a hidden, output-redirected start info, appends
 * quoted arguments, runs it through ProcessHelper.RunCmd and then logs the outcome. The
 * two-argument extract overload just wraps its inputs in SevenZipExtractArguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using TordaLor.Native;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

    /// <summary>
    /// Resolved from BaseDirectory, so it does not depend on the current working directory.
    /// </summary>
    private static readonly string ExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7za/7za.exe");

    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> filesToAdd)
    {
        Log.Info($@"Adding files to archive {archive}: {filesToAdd.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(";")}");
        
        // Paths are deduplicated by full name, so three entries where two share a path give a
        // count of 2 and trigger the warning below.
        var distinctFiles = filesToAdd.Select(x => x.FullName).ToHashSet();
        if (distinctFiles.Count != filesToAdd.Count)
        {
            Log.Warn($@"Some of the files are duplicated, removing duplicates: {filesToAdd.Select(x => x.FullName).JoinStrings(";")}");
        }

        var startInfo = StartProcessInfo();
        // "a" adds to the archive and -mx1 picks 7-Zip's fastest compression level; paths are
        // quoted so spaces survive.
        var args = new List<string>
        {
            "a",
            "-mx1",
            "\"" + archive.FullName + "\"",
        };
        distinctFiles
            .Select(x => "\"" + x + "\"")
            .ForEach(args.Add);
        startInfo.Arguments = args.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length, so without Refresh this check could see the state
        // from before the process ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"void {archive} @ {nameof(AddToArchive)} (7z.exe process exited w/o errors)");
        }

        Log.Info($"Archive {archive} was updated (new size: {archive.Length} bytes)");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"Extracting archive, args: {args}");
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"Output directory does not exist - creating: {args.OutputDirectory}");
            args.OutputDirectory.Create();
        }
        
        var startInfo = StartProcessInfo();
        // "-o" must be joined to its path with no space; "-aoa" overwrites existing files without
        // prompting, otherwise an empty entry leaves a trailing space.
        var argumentsList = new List<string>
        {
            "x",
            "\"" + args.Archive.FullName + "\"",
            "-o\"" + args.OutputDirectory.FullName + "\"",
            args.OverwriteAll ? "-aoa" : string.Empty
        };
        startInfo.Arguments = argumentsList.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);
        // EnumerateFiles lists only top-level files, not subdirectory contents.
        Log.Info("Extracted resources:\n" + args.OutputDirectory.EnumerateFiles().Select(x => $"\t{x.Name} ({x.Length}b)").JoinStrings("\n"));
    }

    private static ProcessStartInfo StartProcessInfo()
    {
        var startInfo = new ProcessStartInfo(ExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        return startInfo;
    }
}
