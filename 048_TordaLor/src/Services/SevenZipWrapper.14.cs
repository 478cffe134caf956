/*
 * Runs an external 7-Zip executable, found under the application's base directory, as a hidden
 * child process to add files to an archive or to extract one. Each public method builds an
 * argument list from StringTable entries and quoted paths, joins it, and hands a ProcessStartInfo
 * from PrepareStartInfo to ProcessHelper.RunCmd. Afterward the archive or output directory is read
 * again from disk and logged.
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
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.GetString(28521));

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Creating/updating archive {archive}, files: {files.Select(x => $"{x.Name}{StringTable.GetString(32605)}{x.Length}{StringTable.GetString(32618)}").JoinStrings(StringTable.GetString(29322))}");

        // Paths are deduplicated by full name, and duplicates only raise a warning. For example,
        // three files where two share a path give two arguments.
        var fileNames = files.Select(x => x.FullName).ToHashSet();
        if (fileNames.Count != files.Count)
        {
            Log.Warn($"Some files are stored under identical names - {files.Select(x => x.FullName).JoinStrings(StringTable.GetString(29322))}");
        }

        var startInfo = PrepareStartInfo();

        var arguments = new List<string>
        {
            StringTable.GetString(29508),
            StringTable.GetString(29506),
            "\"" + archive.FullName + "\"",
        };
        // Each distinct path is wrapped on both sides by the same StringTable entry before it is
        // appended.
        fileNames.Select(x => StringTable.GetString(32634) + x + StringTable.GetString(32634)).ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(StringTable.GetString(29514));

        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length from before the process ran. Without Refresh, a newly
        // created archive would still read as missing.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive {archive} was not created - this usually means 7zip failed to create new archive for some reason");
        }

        Log.Info($"Archive {archive} has {archive.Length} bytes");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extracting archive {arguments}");
        // The target directory is created before 7-Zip runs, so extraction always has somewhere to
        // write.
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }
        var startInfo = PrepareStartInfo();

        var commandLine = new List<string>
        {
            StringTable.GetString(27682),
            "\"" + arguments.Archive.FullName + "\"",
            StringTable.GetString(27699) + arguments.OutputDirectory.FullName + "\"",
            arguments.OverwriteAll ? StringTable.GetString(27847) : string.Empty,
        };
        startInfo.Arguments = commandLine.JoinStrings(StringTable.GetString(28367));

        ProcessHelper.RunCmd(startInfo);
        // EnumerateFiles does not recurse, so only top-level extracted files are logged.
        Log.Info(StringTable.GetString(28365) + arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name}{StringTable.GetString(32657)}{x.Length}{StringTable.GetString(28781)}").JoinStrings(StringTable.GetString(28488)));
    }

    /// <summary>
    /// No window is created and both output streams are redirected, so nothing appears on screen
    /// while 7-Zip runs.
    /// </summary>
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
