/*
 * Runs a 7z.exe found in the application's base directory to create and extract archives. Each
 * operation gets a ProcessStartInfo from GetStartInfo, fills in a quoted argument string and
 * passes it to ProcessHelper.RunCmd. Adding then checks that the archive file exists. Extracting
 * first creates the output directory if needed and afterwards logs the files in it. The
 * two-argument ExtractArchive wraps its inputs in SevenZipExtractArguments and calls the other
 * overload.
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
    private static readonly string SevenZipFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

    public SevenZipWrapper()
    {
    }
    
    public void AddToArchive(FileInfo archiveFile, IReadOnlyList<FileInfo> filesToArchive)
    {
        Log.Info($"Adding to archive {archiveFile}: {filesToArchive.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("; ")}");
        
        // Duplicate paths are dropped by exact string comparison. For example, three entries where
        // two share a path give two arguments, and the count mismatch triggers the warning.
        var filesHashSet = filesToArchive.Select(x => x.FullName).ToHashSet();
        if (filesHashSet.Count != filesToArchive.Count)
        {
            Log.Warn($"Input file collection contains duplicated files: {filesToArchive.Select(x => x.FullName).JoinStrings("; ")}");
        }
        var startInfo = GetStartInfo();
        
        // "a" adds files and -t7z selects the 7z format. Paths are quoted so that paths containing
        // spaces stay single arguments.
        var arguments = new List<string>
        {
            "a", "-t7z", $"\"{archiveFile.FullName}\"",
        };
        filesHashSet
            .Select(x => $"\"{x}\"")
            .ForEach(arguments.Add);
        
        startInfo.Arguments = arguments.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);

        // Refresh drops the file state cached before the process ran, so Exists and Length
        // describe the archive that was just written.
        archiveFile.Refresh();
        if (!archiveFile.Exists)
        {
            throw new FileNotFoundException($"Archive was not created at {archiveFile}");
        }

        Log.Info($"Archive {archiveFile} created, length: {archiveFile.Length}");
        return;
    }
    
    public void ExtractArchive(FileInfo archiveFile, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archiveFile, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($"Extracting archive to directory: {extractArguments}");
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory does not exist, creating a new one: {extractArguments.OutputDirectory}");
            extractArguments.OutputDirectory.Create();
        }
        
        var startInfo = GetStartInfo();
        // "x" extracts, and -o takes the directory with no space before it. -aoa overwrites
        // existing files without prompting.
        var arguments = new List<string>
        {
            "x",
            $"\"{extractArguments.Archive.FullName}\"",
            $"-o\"{extractArguments.OutputDirectory.FullName}\"",
            extractArguments.OverwriteAll ? " -aoa" : string.Empty
        };

        startInfo.Arguments = arguments.JoinStrings(" ");
        
        ProcessHelper.RunCmd(startInfo);

        // EnumerateFiles lists only files at the top level of the directory.
        Log.Info("Archive extracted, output files:" + extractArguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings($" -- "));
    }

    private static ProcessStartInfo GetStartInfo()
    {
        return new ProcessStartInfo(SevenZipFullPath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
