/*
 * Runs a bundled 7za.exe to create and unpack archives. Each operation gets a ProcessStartInfo
 * from GetStartInfo, joins its arguments with spaces and quoted paths, and passes it to
 * ProcessHelper.RunCmd, logging before and after. Compression drops duplicate input paths and
 * fails if no archive file exists afterwards, while extraction creates the target directory first.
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
    /// Resolved against the application base directory, so the working directory does not matter.
    /// </summary>
    private static readonly string _toolPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tools/7Zip/7za.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> filesToBeAdded)
    {
        Log.Info($"Compressing {archive} with {filesToBeAdded.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(", ")}");
        // Duplicates, matched by full path, only cause a warning; compression continues with the
        // distinct set.
        var distinctPaths = filesToBeAdded.Select(x => x.FullName).ToHashSet();
        if (distinctPaths.Count != filesToBeAdded.Count)
        {
            Log.Warn($"Found duplicate files in input, all files: {filesToBeAdded.Select(x => x.FullName)}");
        }

        var startInfo = GetStartInfo();
        // In 7-Zip, "a" adds files and -mx=9 selects maximum compression; the archive path must
        // come before the file list.
        var arguments = new List<string>
        {
            "a",
            "-mx=9",
            $"\"{archive.FullName}\""
        };
        distinctPaths
            .Select(x => $"\"{x}\"")
            .ForEach(arguments.Add);
        
        startInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);

        // FileInfo caches Exists and Length, so without Refresh the check would see the state from
        // before the process ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive was supposed to be compressed, but the output file does not exist: {archive}");
        }
        Log.Info($"Compression of {archive} finished, output size: {archive.Length}b");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo targetDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, targetDirectory));
    }
    
    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"Extract archive with following arguments: {arguments}");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"Target directory doesn't exist, creating: {arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }

        var startInfo = GetStartInfo();
        // "x" extracts with full paths, -o takes the directory with no space, and -aoa overwrites
        // existing files.
        var args = new List<string>
        {
            "x",
            $"\"{arguments.Archive.FullName}\"",
            $"-o\"{arguments.OutputDirectory.FullName}\"",
            arguments.OverwriteAll ? "-aoa" : string.Empty
        };
        startInfo.Arguments = args.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);

        // Lists only top-level files of the output directory.
        Log.Info($"Extraction done: {arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(";\n\t")}");
    }

    private static ProcessStartInfo GetStartInfo()
    {
        return new ProcessStartInfo(_toolPath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
