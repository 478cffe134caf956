/*
 * Runs 7z.exe from the application's base directory as a hidden child process, either to pack
 * files into an archive or to unpack one into a folder. Each public method builds a command line
 * from quoted paths, runs it through RunCmd and logs before and after.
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
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding files to archive {archive}: {files.Select(x => x.FullName).JoinStrings("; ")}");

        // Duplicate full paths collapse here, so three entries with two equal paths yield two file
        // arguments and a warning.
        var uniqueFiles = files.Select(x => x.FullName).ToHashSet();
        if (uniqueFiles.Count != files.Count)
        {
            Log.Warn($"Non unique entries returned by 7z file, probably wrong character in 7zip. Files: {files.Select(x => x.FullName)}");
        }

        var psi = PrepareProcessStartInfo();
        var arguments = new List<string>
        {
            "a",
            "-bsp1",
            "\"" + archive.FullName + "\""
        };
        uniqueFiles.Select(x => "\"" + x + "\"").ForEach(arguments.Add);
        psi.Arguments = arguments.JoinStrings(" ");
        psi.RunCmd();
        // Refresh re-reads the file state; otherwise Exists and Length would reflect the moment
        // before 7-Zip ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive {archive} should've been created by 7zip, but there's no such a file");
        }

        Log.Info($"Finished adding files to archive {archive} - size: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"Extracting {args}");
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"Creating destination directory {args.OutputDirectory}");
            // The directory must exist before the final listing, which enumerates it.
            args.OutputDirectory.Create();
        }

        var psi = PrepareProcessStartInfo();
        // The -aoa switch is added only when OverwriteAll is set.
        psi.Arguments = new List<string>
        {
            "x",
            "\"" + args.Archive.FullName + "\"",
            "\"" + args.OutputDirectory.FullName + "\"",
            (args.OverwriteAll ? "-aoa" : string.Empty)
        }.JoinStrings(" ");
        psi.RunCmd();
        // Lists top-level files only, not those in subdirectories.
        Log.Info("Extracted files: " + args.OutputDirectory.EnumerateFiles().Select(x => x.FullName).JoinStrings(", "));
    }

    /// <summary>
    /// A new instance per call keeps one method's arguments out of another's.
    /// </summary>
    private static ProcessStartInfo PrepareProcessStartInfo()
    {
        return new ProcessStartInfo(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
