/*
 * Runs the 7-Zip command-line tool as a child process to create .7z archives and to extract
 * archives into a folder. Each public call builds a fresh start info, fills its argument string,
 * runs it through ProcessHelper.RunCmd, and then logs the result; archive creation also checks
 * that the output file now exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly TordaLor.Logging.IFluentLog Log = TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(SevenZipWrapper));
    /// <summary>
    /// The executable is expected next to the application's base directory, not looked up on PATH.
    /// </summary>
    private static readonly string SevenZipFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> filesToAdd)
    {
        Log.Info($"Adding files to archive: {archive}\r\nFiles: {filesToAdd.Select(x => $"{x.Name}:{x.Length}bytes").JoinStrings("\r\n")}");
        // Full paths go into a hash set so a file passed twice is archived once; three inputs with
        // one repeated give a count of 2, which triggers the warning.
        var files = filesToAdd.Select(x => x.FullName).ToHashSet();
        if (files.Count != filesToAdd.Count)
        {
            Log.Warn($"Duplicate files: {filesToAdd.Select(x => x.FullName)}");
        }

        var psi = PrepareStartInfo();
        var arguments = new List<string>
        {
            "a",
            "-t7z",
            $"\"{archive.FullName}\"",
        };
        // Each path is quoted so a path containing spaces stays a single argument.
        files.Select(x => $"\"{x}\"").ForEach(arguments.Add);
        psi.Arguments = arguments.JoinStrings(" ");
            
        ProcessHelper.RunCmd(psi);
        // FileInfo caches Exists and Length, so without Refresh a newly written archive could
        // still read as missing.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive not created: {archive}");
        }
        Log.Info($"Archive created: {archive}, length: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($"Extracting archive: {extractArguments}");        
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"Directory not exists, creating: {extractArguments.OutputDirectory}");
            extractArguments.OutputDirectory.Create();
        }
        
        var psi = PrepareStartInfo();
        var arguments = new List<string>
        {
            "x",
            $"\"{extractArguments.Archive.FullName}\"",
            $"-o\"{extractArguments.OutputDirectory.FullName}\"",
            extractArguments.OverwriteAll ? "-aoa" : string.Empty
        };
        psi.Arguments = arguments.JoinStrings(" ");

        ProcessHelper.RunCmd(psi);
        // EnumerateFiles lists only top-level files, so files in extracted subfolders are not
        // logged.
        Log.Info($"Archive extracted, content:\r\n\t{extractArguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name}:{x.Length}bytes").JoinStrings("\r\n\t")}");
    }

    private static ProcessStartInfo PrepareStartInfo()
    {
        // The window is hidden and both output streams are redirected; callers set Arguments
        // afterwards.
        return new ProcessStartInfo(SevenZipFilePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
