/*
 * Drives an external archiver executable, found beside the application, to add files to an archive
 * or extract an archive into a directory. Each operation gets a ProcessStartInfo from
 * CreateStartInfo, joins its arguments into one command line, runs it through
 * ProcessHelper.RunCmd, then checks or logs the result on disk. Both ExtractArchive overloads
 * share one path, with the archive and directory pair wrapped into SevenZipExtractArguments.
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
    /// Resolved once, at type initialisation, against the application's base directory rather than
    /// the current working directory.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringResources.GetString(4981));

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"{StringResources.GetString(12809)}{archive}{StringResources.GetString(12955)}{files.Select(DescribeFile).JoinStrings(StringResources.GetString(12624))}");
        // Two FileInfo objects with the same full path collapse into one entry. For example, three
        // files where two share a path give a set of two, so the counts differ and a warning is
        // logged.
        var uniquePaths = files.Select(GetFullName).ToHashSet();
        if (uniquePaths.Count != files.Count)
        {
            Log.Warn($"{StringResources.GetString(12547)}{files.Select(GetDuplicatePath)}");
        }
        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            StringResources.GetString(12579),
            StringResources.GetString(12577),
            $"{StringResources.GetString(12596)}{archive.FullName}{StringResources.GetString(12596)}"
        };
        // Only the deduplicated set goes onto the command line, so each path is passed once.
        // HashSet enumeration order is unspecified, so the order may differ from the input list.
        uniquePaths.Select(QuotePath).ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(StringResources.GetString(12771));

        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length from its last read. Refresh reloads them, so the check
        // below and the logged size reflect what the process wrote.
        archive.Refresh();
        if (!archive.Exists)
        {
            // A missing archive is treated as failure even when RunCmd returned normally.
            throw new FileNotFoundException($"{StringResources.GetString(12733)}{archive}{StringResources.GetString(12769)}");
        }

        Log.Info($"{StringResources.GetString(12383)}{archive}{StringResources.GetString(12388)}{archive.Length}{StringResources.GetString(12413)}");
        return;

        string DescribeFile(FileInfo file)
        {
            return $"{file.Name}{StringResources.GetString(15458)}{file.Length}{StringResources.GetString(15586)}";
        }
        string GetFullName(FileInfo file)
        {
            return file.FullName;
        }
        string GetDuplicatePath(FileInfo file)
        {
            return file.FullName;
        }
        string QuotePath(string path)
        {
            return $"{StringResources.GetString(15494)}{path}{StringResources.GetString(15494)}";
        }
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($"{StringResources.GetString(14207)}{extractArguments}");
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"{StringResources.GetString(10940)}{extractArguments.OutputDirectory}");
            // The output directory is created before the process starts, so extraction always has
            // a target.
            extractArguments.OutputDirectory.Create();
        }

        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            StringResources.GetString(10563),
            StringResources.GetString(10561) + extractArguments.Archive.FullName + StringResources.GetString(10561),
            StringResources.GetString(9200) + extractArguments.OutputDirectory.FullName + StringResources.GetString(10561),
            extractArguments.OverwriteAll ? StringResources.GetString(8776) : string.Empty,
        };
        startInfo.Arguments = arguments.JoinStrings(StringResources.GetString(7152));
        ProcessHelper.RunCmd(startInfo);
        // Lists only the top-level files of the output directory, including any that were already
        // there before extraction.
        Log.Info(StringResources.GetString(7390) + extractArguments.OutputDirectory.EnumerateFiles().Select(DescribeListing).JoinStrings(StringResources.GetString(7410)));
        return;

        string DescribeListing(FileInfo file)
        {
            return $"{file.Name}{StringResources.GetString(13097)}{file.Length}{StringResources.GetString(13234)}";
        }
    }

    /// <summary>
    /// No console window is shown, and standard output and error are redirected rather than
    /// inherited from this process.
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
