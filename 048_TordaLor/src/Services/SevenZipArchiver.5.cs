/*
 * Runs an external archiver executable from the application's base directory as a hidden child
 * process, either adding files to an archive or extracting one into a directory. Each operation
 * builds a command line from resource strings, runs it through ProcessHelper.RunCmd and then logs
 * the outcome. Adding also checks afterwards that the archive file exists. The two-parameter
 * extract overload wraps its inputs in SevenZipExtractArguments and delegates to the other
 * overload.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipArchiver : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipArchiver).PrepareLogger();
    /// <summary>
    /// Resolved once, against the application's base directory rather than the current working
    /// directory.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringResources.GetString(26047));

    public void AddToArchive(System.IO.FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info(StringResources.GetString(30373) + archive + StringResources.GetString(30323) + files.Select(file => file.Name + StringResources.GetString(31193) + file.Length + StringResources.GetString(30378)).JoinStrings(StringResources.GetString(31028)));
        // Collapses duplicate full paths so that each file is passed once. For example, three
        // entries where two share a path give a set of 2, which triggers the warning and yields
        // two path arguments.
        var hashSet = files.Select(file => file.FullName).ToHashSet();
        if (hashSet.Count != files.Count)
        {
            Log.Warn(StringResources.GetString(30925) + files.Select(file => file.FullName).JoinStrings(StringResources.GetString(31028)));
        }

        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            StringResources.GetString(30790),
            StringResources.GetString(30843),
            StringResources.GetString(31610) + archive.FullName + StringResources.GetString(31610),
        };
        hashSet.Select(s => StringResources.GetString(32546) + s + StringResources.GetString(32546)).ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(StringResources.GetString(31604));

        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length from before the process ran, so without Refresh the
        // check below and the logged size could be stale.
        archive.Refresh();
        if (!archive.Exists)
        {
            // Thrown when the process produced no archive at the target path.
            throw new FileNotFoundException(StringResources.GetString(31592) + archive + StringResources.GetString(31268));
        }

        Log.Info(StringResources.GetString(32146) + archive + StringResources.GetString(32172) + archive.Length + StringResources.GetString(32165));
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info(StringResources.GetString(32007) + extractArguments);
        // The output directory is created before the archiver runs, so the extraction always has
        // an existing target.
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info(StringResources.GetString(31957) + extractArguments.OutputDirectory);
            extractArguments.OutputDirectory.Create();
        }

        var startInfo = CreateStartInfo();
        var arguments = new List<string>
        {
            StringResources.GetString(25334),
            StringResources.GetString(25328) + extractArguments.Archive.FullName + StringResources.GetString(25328),
            StringResources.GetString(25330) + extractArguments.OutputDirectory.FullName + StringResources.GetString(25328),
            extractArguments.OverwriteAll ? StringResources.GetString(25326) : string.Empty
        };

        startInfo.Arguments = arguments.JoinStrings(StringResources.GetString(25323));

        ProcessHelper.RunCmd(startInfo);

        // EnumerateFiles lists only the top level of the output directory, so files extracted into
        // subdirectories are not logged.
        Log.Info(StringResources.GetString(25317) + extractArguments.OutputDirectory.EnumerateFiles()
            .Select(file => file.Name + StringResources.GetString(32446) + file.Length + StringResources.GetString(24690)).JoinStrings(StringResources.GetString(25991)));
    }

    private static ProcessStartInfo CreateStartInfo()
    {
        // Both output streams are redirected and no window is shown.
        return new ProcessStartInfo
        {
            FileName = SevenZipExecutablePath,
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
