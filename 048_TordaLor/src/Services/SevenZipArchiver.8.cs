/*
 * Runs the bundled 7za executable as a hidden child process to create and extract archives. Each
 * operation gets its start settings from CreateProcessStartInfo, joins a 7-Zip command line with
 * quoted paths, and hands it to ProcessHelper.RunCmd. AddToArchive then throws if the archive file
 * is still absent, while ExtractArchive creates the output directory first and logs its files
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipArchiver : ISevenZipWrapper
{
    private static readonly Logging.IFluentLog Log = typeof(SevenZipArchiver).PrepareLogger();
    private static readonly string SevenZipPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Native/7za.exe");

    public void AddToArchive(FileInfo dockerCli, IReadOnlyList<FileInfo> itemsToAdd)
    {
        Log.Info($@"Saving items to {dockerCli}, sources: {itemsToAdd.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(", ")}");

        // Duplicates are matched by exact FullName string and are only logged; the set, not the
        // original list, feeds the arguments, so each path is passed once.
        var distinctItems = itemsToAdd.Select(x => x.FullName).ToHashSet();
        if (distinctItems.Count != itemsToAdd.Count)
        {
            Log.Warn($"Possibly incorrect duplicates detected: {itemsToAdd.Select(x => x.FullName).JoinStrings(", ")}");
        }
        
        var startInfo = CreateProcessStartInfo();
        var arguments = new List<string>
        {
            "a",
            "-y",
            $@"""{dockerCli.FullName}""",
        };
        distinctItems.Select(x => $"\"{x}\"").ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(" ");
        
        ProcessHelper.RunCmd(startInfo);
        
        // FileInfo caches its state, so without Refresh, Exists and Length would describe the file
        // as it was before 7za ran.
        dockerCli.Refresh();
        if (!dockerCli.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive {dockerCli}, archive file does not exist");
        }
        Log.Info($"Successfully created archive {dockerCli}, size: {dockerCli.Length} bytes");
    }

    public void ExtractArchive(FileInfo dockerCli, DirectoryInfo directoryInfo)
    {
        ExtractArchive(new SevenZipExtractArguments(dockerCli, directoryInfo));
    }

    public void ExtractArchive(SevenZipExtractArguments dockerCli)
    {
        Log.Info($"Starting extraction using args: {dockerCli}");

        if (!dockerCli.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory {dockerCli.OutputDirectory}");
            dockerCli.OutputDirectory.Create();
        }
        
        var startInfo = CreateProcessStartInfo();

        var arguments = new List<string>
        {
            "x",
            $@"""{dockerCli.Archive.FullName}""",
            $@"-o""{dockerCli.OutputDirectory.FullName}""",
            dockerCli.OverwriteAll ? "-aoa" : string.Empty,
        };

        startInfo.Arguments = arguments.JoinStrings(" ");
        
        ProcessHelper.RunCmd(startInfo);
        
        // EnumerateFiles lists only the top level of the output directory, so files extracted into
        // subfolders are not logged.
        Log.Info("Successfully extracted files from archive:\r\n" + dockerCli.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\r\n"));
    }

    private static ProcessStartInfo CreateProcessStartInfo()
    {
        return new ProcessStartInfo(SevenZipPath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
