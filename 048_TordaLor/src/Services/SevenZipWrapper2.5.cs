/*
 * Creates and extracts archives by running an external archiver executable that sits in the
 * application's base directory. Each public method builds an argument list from resource strings
 * and quoted paths and joins it into the Arguments of a fresh ProcessStartInfo from
 * CreateStartInfo. It then runs the process through RunCmd and checks the file system for the
 * result before logging it. The only shared state is the static logger and executable path, so
 * calls do not depend on each other or on their order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using SevenZip;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.IO;
using System.IO.Compression;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper2 : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper2).PrepareLogger();
    /// <summary>
    /// Resolved once per type against the application base directory, so it does not depend on the
    /// current working directory.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, global::StringResources.GetString(21088));

    public void CreateArchive(FileInfo outputFile, IReadOnlyList<FileInfo> inputFiles)
    {
        Log.Info(global::StringResources.GetString(31880) + outputFile + global::StringResources.GetString(31858) + inputFiles.Select(selector: static file => file.Name + global::StringResources.GetString(31553) + file.Length + global::StringResources.GetString(26514)).JoinStrings(delimiter: global::StringResources.GetString(31819)));
        IReadOnlyList<FileInfo> files = inputFiles;
        Func<FileInfo, string> fullNameSelector = static file => file.FullName;
        // Deduplicates by full path, so a file listed twice is passed to the archiver once;
        // HashSet enumeration order is not guaranteed, so argument order may differ from
        // inputFiles.
        HashSet<string> hashSet = files.Select(fullNameSelector).ToHashSet();
        // Counts differ only when inputFiles contains duplicate full paths, e.g. three entries
        // naming two distinct files give 2 versus 3.
        if (hashSet.Count != inputFiles.Count)
        {
            Log.Warn(global::StringResources.GetString(25635) + inputFiles.Select(static file => file.FullName));
        }
        ProcessStartInfo processStartInfo = CreateStartInfo();
        List<string> list = new List<string>
        {
            global::StringResources.GetString(25630),
            global::StringResources.GetString(25066),
            global::StringResources.GetString(25080) + outputFile.FullName + global::StringResources.GetString(25080)
        };
        // Each distinct path is wrapped in the same resource string on both sides and appended
        // after the fixed leading arguments.
        IEnumerable<string> enumerable = hashSet.Select(static path => global::StringResources.GetString(26469) + path + global::StringResources.GetString(26469));
        Action<string> action = list.Add;
        enumerable.ForEach(action);
        processStartInfo.Arguments = list.JoinStrings(delimiter: global::StringResources.GetString(25035));
        processStartInfo.RunCmd();
        // FileInfo caches Exists and Length from its first read, so Refresh is needed to see the
        // file the process just wrote.
        outputFile.Refresh();
        // A missing output after the run is turned into an exception here.
        if (!outputFile.Exists)
        {
            throw new FileNotFoundException(global::StringResources.GetString(25039) + outputFile + global::StringResources.GetString(25005));
        }
        Log.Info(global::StringResources.GetString(28353) + outputFile + global::StringResources.GetString(28214) + outputFile.Length + global::StringResources.GetString(28186));
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        // Wraps the two values in an argument object and leaves OverwriteAll at whatever default
        // that type gives it.
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info(global::StringResources.GetString(27188) + arguments);
        // Creates the target directory first when it is absent, so extraction always has a
        // destination.
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info(global::StringResources.GetString(27153) + arguments.OutputDirectory);
            arguments.OutputDirectory.Create();
        }
        ProcessStartInfo processStartInfo = CreateStartInfo();
        List<string> list = new List<string>
        {
            global::StringResources.GetString(27132),
            global::StringResources.GetString(27134) + arguments.Archive.FullName + global::StringResources.GetString(27134),
            global::StringResources.GetString(27081) + arguments.OutputDirectory.FullName + global::StringResources.GetString(27134),
            arguments.OverwriteAll ? global::StringResources.GetString(26948) : string.Empty
        };
        processStartInfo.Arguments = list.JoinStrings(delimiter: global::StringResources.GetString(22329));
        processStartInfo.RunCmd();
        IFluentLog fluentLog = Log;
        // Without a SearchOption this lists only the directory's top-level files, so files
        // extracted into subfolders are not logged.
        IEnumerable<FileInfo> enumerable = arguments.OutputDirectory.EnumerateFiles();
        Func<FileInfo, string> describeFile = static file => file.Name + global::StringResources.GetString(26471) + file.Length + global::StringResources.GetString(26490);
        fluentLog.Info(global::StringResources.GetString(22331) + enumerable.Select(describeFile).JoinStrings(delimiter: global::StringResources.GetString(22295)));
    }

    public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo outputFile, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        Log.Info(global::StringResources.GetString(22169) + sourceDirectory.FullName + global::StringResources.GetString(22139) + outputFile.FullName);
        if (!sourceDirectory.Exists)
        {
            throw new DirectoryNotFoundException(global::StringResources.GetString(22087) + sourceDirectory.FullName);
        }
        ProcessStartInfo processStartInfo = CreateStartInfo();
        // Maps the CompressionLevel to one archiver option string; any value other than the three
        // named ones falls to the last arm.
        string text = compressionLevel switch
        {
            CompressionLevel.Fastest => global::StringResources.GetString(22024),
            CompressionLevel.Optimal => global::StringResources.GetString(22016),
            CompressionLevel.NoCompression => global::StringResources.GetString(21893),
            _ => global::StringResources.GetString(21915),
        };
        string value = text;
        List<string> list = new List<string>
        {
            global::StringResources.GetString(21905),
            value,
            global::StringResources.GetString(21907) + outputFile.FullName + global::StringResources.GetString(21907),
            global::StringResources.GetString(21907) + Path.Combine(sourceDirectory.FullName, global::StringResources.GetString(21909)) + global::StringResources.GetString(21907),
            global::StringResources.GetString(21911)
        };
        processStartInfo.Arguments = list.JoinStrings(delimiter: global::StringResources.GetString(21887));
        processStartInfo.RunCmd();
        outputFile.Refresh();
        // As in CreateArchive, a missing output file after the run becomes a
        // FileNotFoundException.
        if (!outputFile.Exists)
        {
            throw new FileNotFoundException(global::StringResources.GetString(21846) + outputFile.FullName);
        }
        Log.Info(global::StringResources.GetString(21787) + outputFile.FullName + global::StringResources.GetString(21726) + outputFile.Length + global::StringResources.GetString(21367));
    }

    /// <summary>
    /// Returns a new instance on each call, so one method's Arguments never carry over to another.
    /// The process window is hidden and both output streams are redirected.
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
}
