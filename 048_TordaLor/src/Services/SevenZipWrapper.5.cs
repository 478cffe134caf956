/*
 * Runs an external archiver executable to pack a list of files, pack a whole directory, or unpack
 * an archive into a directory. Each public operation logs its inputs and takes a fresh start-info
 * from CreateStartInfo. It then builds a list of argument tokens from resource strings and quoted
 * paths, joins them into one command line and passes it to ProcessHelper.RunCmd. Both packing
 * operations afterwards refresh the output file and throw if it is absent, so a run that leaves no
 * output surfaces as an exception, while extraction logs what it finds in the target directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger(null);

    /// <summary>
    /// Resolved once, at type initialization, against the application's base directory rather than
    /// the working directory, so every call runs the same executable wherever the process was
    /// started.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceStrings.GetString(31936));

    public void CreateArchive(FileInfo outputFile, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"{ResourceStrings.GetString(21046)}{outputFile}{ResourceStrings.GetString(21011)}{files.Select(DescribeFile).JoinStrings(ResourceStrings.GetString(21114))}");

        // A set of full paths collapses FileInfo objects that point at the same file; three inputs
        // with one repeated give a set of two, which differs from the list count and triggers the
        // warning below.
        var uniquePaths = files.Select(x => x.FullName).ToHashSet();
        if (uniquePaths.Count != files.Count)
        {
            Log.Warn($"{ResourceStrings.GetString(21067)}{files.Select(x => x.FullName)}");
        }

        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            ResourceStrings.GetString(19319),
            ResourceStrings.GetString(19308),
            ResourceStrings.GetString(19371) + outputFile.FullName + ResourceStrings.GetString(19371)
        };
        // Only the de-duplicated paths become arguments, so a file listed twice is passed once,
        // and the set's order decides argument order.
        uniquePaths.Select(QuotePath).ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(ResourceStrings.GetString(19404));
        ProcessHelper.RunCmd(startInfo, null);

        // FileInfo caches its state from when it was first read; without Refresh, Exists and
        // Length could still describe the file as it was before the process ran.
        outputFile.Refresh();
        if (!outputFile.Exists)
        {
            throw new FileNotFoundException($"{ResourceStrings.GetString(19120)}{outputFile}{ResourceStrings.GetString(19094)}");
        }

        Log.Info($"{ResourceStrings.GetString(19184)}{outputFile}{ResourceStrings.GetString(18725)}{outputFile.Length}{ResourceStrings.GetString(18778)}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"{ResourceStrings.GetString(18552)}{args}");
        // Created before the process starts, so the archiver always receives an existing target
        // directory.
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"{ResourceStrings.GetString(18520)}{args.OutputDirectory}");
            args.OutputDirectory.Create();
        }

        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            ResourceStrings.GetString(18621),
            ResourceStrings.GetString(18623) + args.Archive.FullName + ResourceStrings.GetString(18623),
            ResourceStrings.GetString(18617) + args.OutputDirectory.FullName + ResourceStrings.GetString(18623),
            args.OverwriteAll ? ResourceStrings.GetString(16497) : string.Empty
        };
        startInfo.Arguments = arguments.JoinStrings(ResourceStrings.GetString(16481));
        ProcessHelper.RunCmd(startInfo, null);

        // EnumerateFiles lists only the top level of the output directory, including files that
        // were there before extraction, so this logs a snapshot of the directory rather than of
        // the archive's contents.
        Log.Info(ResourceStrings.GetString(16483) + args.OutputDirectory.EnumerateFiles().Select(SummarizeFile).JoinStrings(ResourceStrings.GetString(16542)));
    }

    public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo outputFile, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        Log.Info(ResourceStrings.GetString(32540) + sourceDirectory.FullName + ResourceStrings.GetString(32292) + outputFile.FullName);
        if (!sourceDirectory.Exists)
        {
            throw new DirectoryNotFoundException(ResourceStrings.GetString(32321) + sourceDirectory.FullName);
        }

        var startInfo = CreateStartInfo();
        // Maps the framework's CompressionLevel onto archiver switches; a value not named here
        // falls to the default arm instead of throwing, and the parameter's default selects the
        // NoCompression arm.
        var compressionArgument = compressionLevel switch
        {
            CompressionLevel.Fastest => ResourceStrings.GetString(32406),
            CompressionLevel.Optimal => ResourceStrings.GetString(32395),
            CompressionLevel.NoCompression => ResourceStrings.GetString(32031),
            _ => ResourceStrings.GetString(32120)
        };

        var arguments = new List<string>
        {
            ResourceStrings.GetString(32157),
            compressionArgument,
            ResourceStrings.GetString(32152) + outputFile.FullName + ResourceStrings.GetString(32152),
            ResourceStrings.GetString(32152) + Path.Combine(sourceDirectory.FullName, ResourceStrings.GetString(32197)) + ResourceStrings.GetString(32152),
            ResourceStrings.GetString(32193)
        };
        startInfo.Arguments = arguments.JoinStrings(ResourceStrings.GetString(31802));
        ProcessHelper.RunCmd(startInfo, null);

        outputFile.Refresh();
        if (!outputFile.Exists)
        {
            throw new FileNotFoundException(ResourceStrings.GetString(31796) + outputFile.FullName);
        }

        Log.Info($"{ResourceStrings.GetString(31852)}{outputFile.FullName}{ResourceStrings.GetString(31823)}{outputFile.Length}{ResourceStrings.GetString(31814)}");
    }

    /// <summary>
    /// A new instance per call, so arguments set by one operation never carry into the next; no
    /// window is shown and both output streams are redirected.
    /// </summary>
    private static ProcessStartInfo CreateStartInfo()
    {
        return new ProcessStartInfo(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }

    private static string DescribeFile(FileInfo file)
    {
        return $"{file.Name}{ResourceStrings.GetString(19219)}{file.Length}{ResourceStrings.GetString(21002)}";
    }

    private static string QuotePath(string path)
    {
        return ResourceStrings.GetString(18944) + path + ResourceStrings.GetString(18944);
    }

    private static string SummarizeFile(FileInfo file)
    {
        return $"{file.Name}{ResourceStrings.GetString(19127)}{file.Length}{ResourceStrings.GetString(19129)}";
    }
}
