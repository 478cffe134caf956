/*
 * Drives the 7-Zip command-line tool, 7z.exe, which must sit in the application's base directory.
 * Each operation builds a fresh hidden process configuration, turns its inputs into quoted
 * command-line arguments and hands it to ProcessHelper.RunCmd. Adding uses the "a" command and
 * then confirms on disk that the archive exists. Extracting uses the "x" command and first creates
 * the output directory if needed.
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

    private static readonly string SevenZExecutable = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

    public void AddToArchive(FileInfo Archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding files to archive: {Archive}\n{files.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n")}");
        // Full paths go into a hash set, so a path listed twice is passed once. For example, three
        // inputs where two share a path give a count of 2 against 3, which logs the warning and
        // yields two file arguments.
        var distinctFiles = files.Select(x => x.FullName).ToHashSet();
        if (distinctFiles.Count != files.Count)
        {
            Log.Warn($"Repeated files found in the input list: {files.Select(x => x.FullName)}");
        }

        var startInfo = GetStartInfo();
        var args = new List<string> {"a", "-y", $"\"{Archive.FullName}\"", };
        distinctFiles.Select(x => $"\"{x}\"").ForEach(args.Add);
        startInfo.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);

        // FileInfo caches its state from before 7z ran; without Refresh, Exists and Length could
        // report the stale pre-run values.
        Archive.Refresh();
        if (!Archive.Exists)
        {
            throw new FileNotFoundException($"Archive was not created: {Archive}");
        }
        Log.Info($"Archive {Archive} was successfully created, size: {Archive.Length}");
    }

    public void ExtractArchive(FileInfo Archive, DirectoryInfo OutputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(Archive, OutputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments request)
    {
        Log.Info($"Extracting files from archive: {request}");
        if (!request.OutputDirectory.Exists)
        {
            Log.Info($"Output directory doesn't exist - creating, OutputDirectory: {request.OutputDirectory}");
            request.OutputDirectory.Create();
        }
        var startInfo = GetStartInfo();
        var args = new List<string>
        {
            "x",
            $"\"{request.Archive.FullName}\"",
            $"-o\"{request.OutputDirectory.FullName}\"",
            request.OverwriteAll ? "-y" : string.Empty,
        };
        startInfo.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // EnumerateFiles lists only top-level files, so anything extracted into subfolders is not
        // shown.
        Log.Info($"Archive extracted, output directory contents: {request.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n\t")}");
    }

    /// <summary>
    /// A new instance per call keeps the Arguments set by one operation from carrying into another.
    /// </summary>
    private static ProcessStartInfo GetStartInfo()
    {
        return new ProcessStartInfo(SevenZExecutable)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
