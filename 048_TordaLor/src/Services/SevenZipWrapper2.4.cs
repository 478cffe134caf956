/*
 * Drives a bundled 7z.exe command-line tool to create and extract archives. Each public method
 * builds a list of arguments, wraps paths in double quotes and joins the list with spaces into a
 * fresh ProcessStartInfo from CreateProcessStartInfo, then runs it synchronously through
 * ProcessHelper.RunCmd. Both creation paths refresh the target FileInfo afterwards and throw
 * FileNotFoundException if no archive appeared, while extraction first creates the output
 * directory and afterwards logs the files it finds there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper2 : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper2).PrepareLogger();
    /// <summary>
    /// Resolved against the application base directory, so the executable must sit under
    /// Native\Win7 beside the application's binaries.
    /// </summary>
    private static readonly string SevenZipPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Native\Win7\7z.exe");

    public void CreateArchive([NotNull] FileInfo archive, [NotNull] [ItemNotNull] IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Creating archive {archive}, files:\n\t{files.Select(x => $"{x}").JoinStrings("\n\t")}");

        // Duplicate full paths collapse here so each file is passed to 7z once; for three entries
        // where two share a path, the set holds two and a warning is logged instead of failing.
        var filePaths = files.Select(x => x.FullName).ToHashSet();
        if (filePaths.Count != files.Count)
        {
            Log.Warn($"Provided files collection has duplicates: {files.Select(x => x.FullName)}");
        }

        var procArgs = CreateProcessStartInfo();

        var args = new List<string>
        {
            @"a", // a command
            @"-t7z", // type of archive
            $@"""{archive.FullName}"""
        };
            
        // Quoting keeps paths containing spaces as single command-line arguments.
        filePaths.Select(x => $@"""{x}""").ForEach(args.Add);
        procArgs.Arguments = args.JoinStrings(@" ");
        ProcessHelper.RunCmd(procArgs);
        // FileInfo caches Exists and Length from before the process ran, so without this refresh
        // the check below would see stale state.
        archive.Refresh();

        if (!archive.Exists)
        {
            throw new FileNotFoundException($@"Archive was not found after creation: {archive}");
        }
        Log.Info($"Archive was created: {archive}, size: {archive.Length}");
    }

    public void ExtractArchive([NotNull] FileInfo archive, [NotNull] DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive([NotNull] SevenZipExtractArguments extractArgs)
    {
        Log.Info($@"Extracting archive: {extractArgs}");
        if (!extractArgs.OutputDirectory.Exists)
        {
            Log.Info($@"Output directory was not found, creating {extractArgs.OutputDirectory}");
            extractArgs.OutputDirectory.Create();
        }
            
        var procArgs = CreateProcessStartInfo();
        var args = new List<string>
        {
            "x", // x command for the extraction with full path structure
            $@"""{extractArgs.Archive.FullName}""",
            $@"-o""{extractArgs.OutputDirectory.FullName}""",
            extractArgs.OverwriteAll ? "-y" : string.Empty,
        };
        procArgs.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(procArgs);
        // EnumerateFiles without options lists only the top level of the output directory, so
        // extracted subfolders' files are not logged.
        Log.Info($"Extraction process completed, output files:\n\t{extractArgs.OutputDirectory.EnumerateFiles().Select(x => $@"'{x.Name}'").JoinStrings(@",")}");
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

    public void CreateFromDirectory([NotNull] DirectoryInfo directory, [NotNull] FileInfo dstFile, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        Log.Info($@"Compressing from directory: {directory.FullName} to: {dstFile.FullName}");
        if (!directory.Exists)
        {
            throw new DirectoryNotFoundException(@"Source directory does not exist: " + directory.FullName);
        }
            
        var procArgs = CreateProcessStartInfo();
        // Maps the framework enum onto 7z's -mx levels; any value not listed falls back to -mx5,
        // the same as Optimal.
        var compressionLevelStr = compressionLevel switch
        {
            CompressionLevel.Fastest => @"-mx1",
            CompressionLevel.Optimal => @"-mx5",
            CompressionLevel.NoCompression => @"-mx0",
            _ => @"-mx5",
        };
        var args = new List<string>
        {
            @"a",
            compressionLevelStr,
            @"""" + dstFile.FullName + @"""",
            @"""" + Path.Combine(directory.FullName, @"*") + @"""",
            @"-r-", // do not recurse subdirs
        };
        procArgs.Arguments = args.JoinStrings(@" ");
        ProcessHelper.RunCmd(procArgs);
        // Refresh again so the existence check reflects the file 7z just wrote.
        dstFile.Refresh();
        if (!dstFile.Exists)
        {
            throw new FileNotFoundException(@"Expected archive was not created: " + dstFile.FullName);
        }
        Log.Info($@"Archive was created: {dstFile.FullName}, size: {dstFile.Length}");
    }
}
