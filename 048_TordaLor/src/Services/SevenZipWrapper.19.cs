/*
 * Runs the 7za.exe console tool from the application's base directory to create and unpack
 * archives. Each operation gets a hidden start info with redirected output from PrepareProcess,
 * builds a quoted argument string and passes it to ProcessHelper.RunCmd. AddToArchive removes
 * repeated paths first and afterwards checks that the archive file exists. Extraction creates the
 * output directory first and logs the files found in it afterwards.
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

    private static readonly string SevenZipPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"7za.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding files to archive {archive} {files.Select(x => $"{x.Name} ({x.Length})").JoinStrings(", ")}");
        // Comparing the set size with the list size reveals repeated full paths; for example,
        // three entries naming two distinct files give 2 versus 3, which logs a warning, and only
        // the two distinct paths reach the command.
        var uniqueFiles = files.Select(x => x.FullName).ToHashSet();
        if (uniqueFiles.Count != files.Count)
        {
            Log.Warn($"Duplicate files detected: {files.Select(x => x.FullName).JoinStrings(", ")}");
        }
        var processInfo = PrepareProcess();
        // Command "a" with -mx=9 asks 7-Zip for its highest compression level; quoting the archive
        // path keeps a path with spaces as one argument.
        var processArgs = new List<string> {@"a", "-mx=9", $"\"{archive.FullName}\""};
        uniqueFiles.Select(x => $"\"{x}\"").ForEach(processArgs.Add);
        processInfo.Arguments = processArgs.JoinStrings(" ");
        ProcessHelper.RunCmd(processInfo);
        // Refresh is needed because FileInfo caches Exists and Length from before the process ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive was not created ({archive})");
        }
        Log.Info($"Successfully created archive {archive} ({archive.Length} bytes)");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo target)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, target));
    }

    public void ExtractArchive(SevenZipExtractArguments settings)
    {
        Log.Info($"Extracting ({settings})");
        if (!settings.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory ({settings.OutputDirectory})");
            settings.OutputDirectory.Create();
        }
        var processInfo = PrepareProcess();
        // -aoa makes 7-Zip overwrite existing files without prompting; without OverwriteAll, an
        // empty entry takes its place.
        var processArgs = new List<string>
        {
            @"x",
            $"\"{settings.Archive.FullName}\"",
            $@"-o""{settings.OutputDirectory.FullName}""",
            settings.OverwriteAll ? @"-aoa" : string.Empty
        };
        processInfo.Arguments = processArgs.JoinStrings(" ");
        ProcessHelper.RunCmd(processInfo);
        // Only top-level files of the output directory are listed, not files in nested folders.
        Log.Info("Extraction done: " + settings.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length})").JoinStrings("; "));
    }

    /// <summary>
    /// A hidden window and redirected streams keep the tool from showing a console window.
    /// </summary>
    private static ProcessStartInfo PrepareProcess() =>
        new(SevenZipPath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
}
