/*
 * Drives a bundled 7-Zip console executable to build and unpack archives. Each operation gets a
 * hidden-window start info from one shared helper, joins quoted command-line tokens with spaces,
 * and passes them to ProcessHelper.RunCmd. Adding then throws FileNotFoundException if no archive
 * file exists, while extracting first creates the output directory.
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
    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding to archive {archive} files: {files.Select(x => x.FullName).JoinStrings(", ")}");
        // Deduplicates by full path, so three inputs with one repeat yield two path arguments and
        // a warning.
        var totalFiles = files.Select(x => x.FullName).ToHashSet();
        if (totalFiles.Count != files.Count)
        {
            Log.Warn($"Removed duplicate values: {files.Select(x => x.FullName)}");
        }

        var startInfo = GetProcessStartInfo();
        // Uses the add command at maximum compression (-mx=9), quoting the archive path so spaces
        // don't split it.
        var arguments = new List<string>
        {
            "a",
            "-mx=9",
            $"\"{archive.FullName}\"",
        };

        totalFiles
            .Select(x => $"\"{x}\"")
            .ForEach(arguments.Add);

        startInfo.Arguments = arguments.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);

        var appArchive = archive;
        // FileInfo caches file state, so Refresh is needed before Exists and Length reflect what
        // 7-Zip just wrote.
        appArchive.Refresh();
        if (!appArchive.Exists)
        {
            throw new FileNotFoundException($"Archive file {archive} was not created");
        }
        else
        {
            Log.Info($"Archive {archive} was created, length: {archive.Length}");
        }
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments archiveArguments)
    {
        Log.Info($"Extracting archive {archiveArguments}");
        if (!archiveArguments.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory {archiveArguments.OutputDirectory}");
            archiveArguments.OutputDirectory.Create();
        }

        var startInfo = GetProcessStartInfo();
        // The -spe switch stops 7-Zip nesting a same-named root folder inside the output
        // directory, and -aoa overwrites existing files without prompting.
        var arguments = new List<string>
        {
            "x",
            $"\"{archiveArguments.Archive.FullName}\"",
            $"-spe -o\"{archiveArguments.OutputDirectory.FullName}\"",
            archiveArguments.OverwriteAll ? "-aoa" : string.Empty,
        };

        startInfo.Arguments = arguments.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);
        // EnumerateFiles lists only the top level, so files in extracted subfolders are not
        // logged.
        Log.Info($"Archive extracted, files: {archiveArguments.OutputDirectory.EnumerateFiles().Select(x => x.FullName).JoinStrings(", ")}");
    }

    private static ProcessStartInfo GetProcessStartInfo()
    {
        return new ProcessStartInfo(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }

    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
    /// <summary>
    /// Resolved once, relative to the application base directory.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tordalor/7za.exe");
}
