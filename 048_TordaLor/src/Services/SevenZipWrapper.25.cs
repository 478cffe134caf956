/*
 * Creates and extracts archives by running the 7za.exe that sits in the application's base
 * directory. Each public operation builds a list of arguments, joins them with spaces and starts
 * the process through ProcessHelper.RunCmd. It then checks the file system to confirm or log the
 * result. The two-argument extract overload wraps its inputs in SevenZipExtractArguments and
 * delegates.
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
    private static readonly string SevenZaPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7za.exe");

    public void AddToArchive(FileInfo targetArchive, IReadOnlyList<FileInfo> filesToZip)
    {
        Log.Info($"Archiving files into {targetArchive}, filesToZip: {filesToZip.Select(x => $"{x.Name} ({x.Length})").JoinStrings(" | ")}");

        // The default string HashSet compares paths ordinally, so exact duplicates collapse. A
        // count mismatch only logs a warning, and archiving continues with the unique paths.
        var zipFilesSet = filesToZip.Select(x => x.FullName).ToHashSet();
        if (zipFilesSet.Count != filesToZip.Count)
        {
            Log.Warn($"Input files contain duplicates after case change: {filesToZip.Select(x => x.FullName)}");
        }

        var startInfo = PrepareDefaultStartupInfo();
        var command = new List<string>
        {
            "a",
            $@"""{targetArchive.FullName}""",
        };
        // Each path is quoted so that a path containing spaces stays one argument, e.g. a
        // "C:\out.7z" "C:\my file.txt".
        zipFilesSet.Select(x => $@"""{x}""").ForEach(command.Add);
        startInfo.Arguments = command.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length from before the process ran, so it must be refreshed
        // before the check.
        targetArchive.Refresh();
        if (!targetArchive.Exists)
        {
            throw new FileNotFoundException($"Archive {targetArchive} was not created");
        }

        Log.Info($"Archived files into {targetArchive}, total size: {targetArchive.Length}");
    }

    public void ExtractArchive(FileInfo targetFile, DirectoryInfo targetDir)
    {
        ExtractArchive(new SevenZipExtractArguments(targetFile, targetDir));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extracting archive {arguments}");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Target directory does not exist, creating: {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }
        
        var startInfo = PrepareDefaultStartupInfo();
        var command = new List<string>
        {
            "x",
            $@"""{arguments.Archive.FullName}""",
            $@"-o""{arguments.OutputDirectory.FullName}""",
            arguments.OverwriteAll ? "-aoa" : string.Empty
        };
        startInfo.Arguments = command.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        Log.Info("Extracted files: " + arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length})").JoinStrings(" | "));
    }

    /// <summary>
    /// Hides any console window and redirects both output streams.
    /// </summary>
    private static ProcessStartInfo PrepareDefaultStartupInfo()
    {
        return new ProcessStartInfo(SevenZaPath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
