/*
 * Wraps an external archiver executable for creating and unpacking archives by launching it as a
 * hidden child process. Each public method builds a space-joined argument string on a fresh start
 * configuration from GetDefaultExeConfiguration, hands it to ProcessHelper.RunCmd, then checks or
 * logs the result on disk. The single-argument ExtractArchive overload only wraps its inputs and
 * forwards to the other overload.
 */
using System;
using System.IO;
using TordaLor.Logging;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

    /// <summary>
    /// The path is resolved once, against the application base directory, so every call launches
    /// this same file regardless of the current working directory.
    /// </summary>
    private static readonly string exe7ZipPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xB56S94U494P2DjN4Dm7C3ZK0Ic");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> filesToAdd)
    {
        Log.Info($"Adding files to archive {archive}, targets: {filesToAdd.Select(x => $"{x.Name}, size: {x.Length}").JoinStrings("\n\t")}");
        // The set drops repeated full paths so each file is passed once, with a warning only.
        // Comparison is by exact string, so paths differing only in letter case are both kept.
        var toAddNames = filesToAdd.Select(x => x.FullName).ToHashSet();
        if (toAddNames.Count != filesToAdd.Count)
        {
            Log.Warn($"Files list contained duplicates: \n{filesToAdd.Select(x => x.FullName).JoinStrings("\n\t")}");
        }
        var arguments = GetDefaultExeConfiguration();
        var args = new List<string>
        {
            "a",
            "-r",
            "\"" + archive.FullName + "\"",
        };
        // Quoting each path keeps names containing spaces as single arguments.
        toAddNames.Select(x => "\"" + x + "\"").ForEach(args.Add);
        arguments.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(arguments);
        // FileInfo caches existence and length, so without Refresh the check below could report a
        // stale state.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive is not created: {archive}");
        }
        Log.Info($"Archive is ready: {archive}, size: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extracting archive by arguments: {arguments}");
        // The output directory is created before launch so the target already exists when the
        // process runs.
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }
        var definition = GetDefaultExeConfiguration();
        var args = new List<string>
        {
            "x",
            "\"" + arguments.Archive.FullName + "\"",
            "-o" + "\"" + arguments.OutputDirectory.FullName + "\"",
            arguments.OverwriteAll ? "-aoa" : string.Empty,
        };
        // When OverwriteAll is false the empty entry still adds a trailing space to the joined
        // string.
        definition.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(definition);
        // EnumerateFiles lists only top-level files, so extracted subfolders and their contents
        // are not logged.
        Log.Info("Archive is extracted \nAfter extraction, items:\n\t" + arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name}, size: {x.Length}").JoinStrings("\n\t"));
    }

    private static ProcessStartInfo GetDefaultExeConfiguration()
    {
        return new ProcessStartInfo(exe7ZipPath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
