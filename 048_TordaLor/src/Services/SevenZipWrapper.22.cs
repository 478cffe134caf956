/*
 * Creates and extracts archives by running an external executable from the application base
 * directory, with no visible window and with its output redirected. Both operations get their
 * start info from one shared helper. They build Arguments from a list of table-looked-up strings
 * and quoted paths, joined with a separator, and pass it to ProcessHelper.RunCmd. Creation removes
 * duplicate input paths and checks afterwards that the archive exists. Extraction creates the
 * output directory first and then logs the files it holds.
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
        Log.Info($"Creating archive {archive}: {files.Select(x => $"{x.Name}{global::StringTable.GetString(11940)}{x.Length}{global::StringTable.GetString(11937)}").JoinStrings($@"{global::StringTable.GetString(13516)}")}");
        // Duplicates by full path collapse here. For example, three inputs where two share a path
        // give a Count of 2 against 3, so the warning is logged but the run still goes ahead with
        // the two distinct paths.
        var fullNames = files.Select(x => x.FullName).ToHashSet();
        if (fullNames.Count != files.Count)
        {
            Log.Warn($"Detected files collision after conversion to 'FullName' format: {files.Select(x => x.FullName)}");
        }

        var startInfo = CreateStartInfo();

        var arguments = new List<string>
        {
            $@"{global::StringTable.GetString(13440)}", $@"{global::StringTable.GetString(13457)}", $@"""{archive.FullName}""",
        };

        // Each path is wrapped in double quotes so a path containing spaces stays one argument;
        // the order follows the HashSet's enumeration.
        fullNames.Select(x => $@"""{x}""").ForEach(arguments.Add);

        startInfo.Arguments = arguments.JoinStrings($@"{global::StringTable.GetString(16346)}");

        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length, so without Refresh the check below could see the
        // state from before the process ran.
        archive.Refresh();

        if (!archive.Exists)
        {
            throw new FileNotFoundException($@"{global::StringTable.GetString(8733)}{archive}{global::StringTable.GetString(8856)}");
        }

        Log.Info($"Archive {archive} has been created, total size: {archive.Length}{global::StringTable.GetString(8555)}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        // Wraps the pair in SevenZipExtractArguments so both overloads share one code path.
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($@"{global::StringTable.GetString(10177)}{extractArguments}");

        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory does not exist, creating it: {extractArguments.OutputDirectory}");
            extractArguments.OutputDirectory.Create();
        }

        var startInfo = CreateStartInfo();

        var arguments = new List<string>
        {
            $@"{global::StringTable.GetString(12276)}",
            $@"{global::StringTable.GetString(12213)}{extractArguments.Archive.FullName}{global::StringTable.GetString(12213)}",
            $@"{global::StringTable.GetString(12108)}{extractArguments.OutputDirectory.FullName}{global::StringTable.GetString(12213)}",
            extractArguments.OverwriteAll ? $@"{global::StringTable.GetString(12095)}" : string.Empty,
        };

        startInfo.Arguments = arguments.JoinStrings($@"{global::StringTable.GetString(12090)}");

        ProcessHelper.RunCmd(startInfo);

        // Only top-level files are listed, and files already present before extraction appear too.
        Log.Info($@"{global::StringTable.GetString(12088)}{extractArguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name}{global::StringTable.GetString(11895)}{x.Length}{global::StringTable.GetString(11896)}").JoinStrings($@"{global::StringTable.GetString(12012)}")}");
    }

    private static ProcessStartInfo CreateStartInfo()
    {
        return new ProcessStartInfo(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardError = true,
            RedirectStandardOutput = true
        };
    }

    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

    /// <summary>
    /// Resolved once at type initialization against the application base directory, not the current
    /// working directory.
    /// </summary>
    private static readonly string SevenZipExecutablePath = global::System.IO.Path.Combine(global::System.AppDomain.CurrentDomain.BaseDirectory, $@"{global::StringTable.GetString(11990)}");
}
