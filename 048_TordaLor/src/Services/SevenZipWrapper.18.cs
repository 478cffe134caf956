/*
 * Runs a bundled 7z executable as a child process to create and unpack archives. Each operation
 * gets a hidden-window start info from PrepareStartInfo, sets a space-joined argument string with
 * quoted paths, and hands it to RunCmd. Creation then checks that the archive file exists;
 * extraction logs what is in the output directory.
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
    /// Resolved against the application's base directory, so the executable must sit under the
    /// app's own folder.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Dependencies/7z/7z.exe");

    public void AddToArchive(FileInfo outputFileName, IReadOnlyList<FileInfo> filesToAdd)
    {
        Log.Info($"Adding {outputFileName} <- {filesToAdd.Select(y => $"{y.Name} ({y.Length}b)").JoinStrings(", ")}");
        var uniquePaths = filesToAdd.Select(y => y.FullName).ToHashSet();
        // Duplicates only cause a warning: three entries with two sharing a path give 2 versus 3,
        // and only the two distinct paths are passed on.
        if (uniquePaths.Count != filesToAdd.Count)
        {
            Log.Warn($"Looks like there are some duplicates among the following items:\n\t{filesToAdd.Select(y => y.FullName).JoinStrings(", ")}");
        }

        var psi = PrepareStartInfo();
        var arguments = new List<string>
        {
            "a",
            "-mx=3",
            $@"""{outputFileName.FullName}"""
        };
        uniquePaths.Select(y => $@"""{y}""").ForEach(arguments.Add);

        psi.Arguments = arguments.JoinStrings(" ");
        psi.RunCmd();
        // FileInfo caches Exists and Length from before 7z ran, so without Refresh the check below
        // could see stale values.
        outputFileName.Refresh();

        if (!outputFileName.Exists)
        {
            throw new FileNotFoundException($"Could not create archive {outputFileName}");
        }
        Log.Info($"Archive {outputFileName} is created, size: {outputFileName.Length}");
    }

    public void ExtractArchive(FileInfo archiveFileName, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archiveFileName, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"Unpacking archive {args}...");

        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory {args.OutputDirectory}");
            args.OutputDirectory.Create();
        }

        var psi = PrepareStartInfo();
        var arguments = new List<string>
        {
            "x",
            $@"""{args.Archive.FullName}""",
            $@"-o""{args.OutputDirectory.FullName}""",
            args.OverwriteAll ? "-aoa" : string.Empty,
        };

        psi.Arguments = arguments.JoinStrings(" ");
        psi.RunCmd();

        // EnumerateFiles lists only the top level, and includes files that were there before
        // extraction.
        Log.Info("Extracted files: \n\t" + args.OutputDirectory.EnumerateFiles().Select(x => x.FullName).JoinStrings("\n\t"));
    }
    
    private static ProcessStartInfo PrepareStartInfo()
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
