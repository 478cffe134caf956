/*
 * Drives the 7za.exe command-line tool to pack files into an archive and to unpack one into a
 * directory. Each operation builds a quoted argument list, starts the tool through
 * ProcessHelper.RunCmd with a hidden window and redirected output, and then checks the file system
 * for the result. The simple extract overload forwards to the one that takes
 * SevenZipExtractArguments.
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
    /// The tool is looked up beside the application's base directory, not the current working
    /// directory.
    /// </summary>
    private static readonly string SevenZipExeName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7za.exe");

    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Creating archive {archive}, files: {files.Select(x => $"{x.Name} ({x.Length})").JoinStrings(", ")}");
        // The hash set drops repeated paths. For three inputs where one path appears twice, the
        // set holds two entries, the warning is logged, and only two paths reach 7-Zip.
        var processedFiles = files.Select(x => x.FullName).ToHashSet();
        if (processedFiles.Count != files.Count)
        {
            Log.Warn($"Found duplicate files in archive input: {files.Select(x => x.FullName).JoinStrings(", ")}");
        }

        var pi = PrepareProcessStartInfo();
        // The "a" command adds to the archive, and -mx7 sets compression level 7.
        var args = new List<string>
        {
            "a",
            "-mx7",
            $"\"{archive.FullName}\""
        };
        processedFiles.Select(x => $"\"{x}\"").ForEach(args.Add);
        pi.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(pi);

        // Refresh is needed because FileInfo caches Exists and Length from before the tool ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive {archive} - resulting file was not found");
        }
        Log.Info($"Created archive {archive}, Size: {archive.Length} bytes");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"Extracting 7z file: {args}");
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"Output directory does not exist, creating: {args.OutputDirectory}");
            args.OutputDirectory.Create();
        }

        var pi = PrepareProcessStartInfo();
        // When OverwriteAll is false, the empty entry leaves a trailing space in the joined
        // arguments. When it is true, -y answers yes to overwrite prompts.
        var processArgs = new List<string>
        {
            "x",
            $"\"{args.Archive.FullName}\"",
            $"-o\"{args.OutputDirectory.FullName}\"",
            args.OverwriteAll ? "-y" : string.Empty
        };
        pi.Arguments = processArgs.JoinStrings(" ");
        ProcessHelper.RunCmd(pi);

        Log.Info($"7z is done, extraction result: {args.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length})").JoinStrings(", ")}");
    }

    private static ProcessStartInfo PrepareProcessStartInfo()
    {
        return new ProcessStartInfo(SevenZipExeName)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
