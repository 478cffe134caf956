/*
 * Packs files into 7z archives and unpacks archives by running the 7z.exe found in the
 * application's base directory as a hidden child process. Each public method builds a 7-Zip
 * command line of quoted paths and passes a start info from CreateStartInfo to
 * ProcessHelper.RunCmd. It then checks or logs the result on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipArchiver : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipArchiver).PrepareLogger();
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"7z.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding to archive {archive}:\n\t{files.Select(x => x.FullName).JoinStrings("\n\t")}");
        // Duplicate full paths collapse here, so each file is passed to 7-Zip once; for example,
        // three entries naming two distinct paths give a count of 2 against 3 and trigger the
        // warning below.
        var filePaths = files.Select(x => x.FullName).ToHashSet();
        if (filePaths.Count != files.Count)
        {
            Log.Warn($"[TordaLor::Native::SevenZipWrapper.AddToArchive] Some files have duplicate paths:\n{files.Select(x => x.FullName).JoinStrings("\n")}");
        }

        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            "a",
            "-t7z",
            "\"" + archive.FullName + "\""
        };
        // Each path is quoted so that paths containing spaces stay one argument, and all of them
        // follow the archive name as the add command expects.
        filePaths.Select(x => $"\"{x}\"")
            .ForEach(arguments.Add);

        startInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches its state, so without this refresh Exists and Length would still
        // describe the file as it was before packing.
        archive.Refresh();

        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive not found after packing (?) - {archive}");
        }

        Log.Info($"[SevenZipWrapper.AddToArchive] Created archive {archive}, size: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"[TordaLor::Native::SevenZipWrapper.Extract] Going to extract {arguments}");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"[TordaLor::Native::SevenZipWrapper.Extract] Output dir {arguments.OutputDirectory} didn't exist - creating it");
            arguments.OutputDirectory.Create();
        }

        var processStartInfo = CreateStartInfo();
        // The -y switch answers prompts with yes so the hidden process never waits for input, and
        // the output path follows -o with no space, as 7-Zip requires.
        var list = new List<string>
        {
            "x", "-y",
            "\"" + arguments.Archive.FullName + "\"",
            "-o\"" + arguments.OutputDirectory.FullName + "\"",
            arguments.OverwriteAll ? "-aoa" : string.Empty
        };
        processStartInfo.Arguments = list.JoinStrings(" ");
        ProcessHelper.RunCmd(processStartInfo);
        // EnumerateFiles is not recursive, so only files directly inside the output directory are
        // listed.
        Log.Info($"[TordaLor::Native::SevenZipWrapper.Extract] Extracted files: " +
            arguments.OutputDirectory.EnumerateFiles().Select(x => x.FullName).JoinStrings(", "));
    }

    private static ProcessStartInfo CreateStartInfo()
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
