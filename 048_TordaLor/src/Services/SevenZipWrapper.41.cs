/*
 * Wraps a 7z.exe located in the application's base directory to create 7z archives and extract
 * them. Each public operation builds a command line, starts the tool through ProcessHelper.RunCmd
 * with a hidden window and redirected output, then checks or logs the result on disk. The two
 * ExtractArchive overloads share one path, with the FileInfo/DirectoryInfo overload wrapping its
 * inputs in SevenZipExtractArguments.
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

    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding files to archive {archive}:\n\t{files.Select(static x => $"{x.Name} ({x.Length} bytes)").JoinStrings("\n\t")}");
        // Duplicate full paths collapse into one entry, so each path is passed to 7z only once;
        // the count check below logs a warning whenever any were dropped.
        var uniqueFileNames = files.Select(static x => x.FullName).ToHashSet();
        if (uniqueFileNames.Count != files.Count)
        {
            Log.Warn($"Some files are in the sub-directories based on their names. \n\tFiles: {files.Select(static x => x.FullName)}");
        }

        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            "a",
            "-t7z",
            "\"" + archive.FullName + "\"",
        };
        // Each path is quoted so that names containing spaces stay single arguments.
        uniqueFileNames.Select(x => "\"" + x + "\"").ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length, so without Refresh both would still show the state
        // from before 7z ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Failed to add files to archive {archive}");
        }

        Log.Info($"Added files to the archive {archive}, size of the archive: {archive.Length} bytes");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($"Extracting archive: {extractArguments}");
        // The output directory is created beforehand so that the file listing logged after
        // extraction has a directory to enumerate.
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory not found, creating: {extractArguments.OutputDirectory}");
            extractArguments.OutputDirectory.Create();
        }


        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            "x",
            "\"" + extractArguments.Archive.FullName + "\"",
            "-o\"" + extractArguments.OutputDirectory.FullName + "\"",
            extractArguments.OverwriteAll ? "-y" : string.Empty
        };
        startInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        Log.Info("Extracted archive\n\tResult:\n\t" +
                 extractArguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length} bytes)").JoinStrings("\n\t"));
    }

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
