/*
 * Drives a 7z.exe that sits beside the application, to build and unpack archives by composing
 * command lines and running them through ProcessHelper.RunCmd. Both operations share
 * CreateProcess, which returns a hidden, windowless start info with redirected output and error.
 * Adding removes duplicate paths, runs the "a" command, then confirms the archive exists on disk.
 * Extracting creates the output directory if needed, runs "x" and logs the files it finds.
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
    /// The executable is looked up in the application base directory, not the working directory or
    /// PATH.
    /// </summary>
    private static readonly string ExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"7z.exe");

    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding files to archive {archive}:\r\n{files.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\r\n")}");
        // Duplicates are found by comparing the set size with the list count. For example, three
        // entries with one repeated path give a set of two, which logs a warning and passes only
        // two paths to 7z.
        var uniqueFiles = files.Select(x => x.FullName).ToHashSet();
        if (uniqueFiles.Count != files.Count)
        {
            Log.Warn(
                $"List of files has duplicates, original list: {files.Select(x => x.FullName).JoinStrings(", ")}");
        }
        var processArgs = CreateProcess();

        var args = new List<string>
        {
            "a",
            "-ssw", //compresses files open for writing including locked.
            $"\"{archive.FullName}\"",
        };
        // Each path is wrapped in double quotes so a path containing spaces stays one argument.
        uniqueFiles.Select(x => $"\"{x}\"").ForEach(args.Add);
        processArgs.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(processArgs);
        // FileInfo caches Exists and Length from before the process ran, so Refresh is needed for
        // the check below to see the new archive.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Failed to write archive {archive}");
        }
        Log.Info($"Added files to new archive {archive} ({archive.Length} bytes)");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments e)
    {
        Log.Info($"Extracting archive. Args: {e}");
        if (!e.OutputDirectory.Exists)
        {
            Log.Info($"Directory not found, creating - {e.OutputDirectory}");
            e.OutputDirectory.Create();
        }

        var processArgs = CreateProcess();

        var args = new List<string>
        {
            "x",
            $"\"{e.Archive.FullName}\"",
            $"-o\"{e.OutputDirectory.FullName}\"",
            e.OverwriteAll ? "-aoa" : string.Empty,
        };
        processArgs.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(processArgs);

        // EnumerateFiles lists only the top level of the output directory, so files extracted into
        // subfolders are not logged.
        Log.Info("Extracted archive, files:\r\n" + e.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\r\n"));
    }

    private static ProcessStartInfo CreateProcess()
    {
        return new ProcessStartInfo(ExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
