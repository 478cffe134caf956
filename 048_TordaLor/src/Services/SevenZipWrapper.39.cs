/*
 * Runs an external archiver executable, located in the application's base directory, to add files
 * to an archive or to extract an archive into a directory. Both operations get a hidden
 * ProcessStartInfo with redirected output from CreateStartInfo. They join a list of argument
 * strings into one command line and pass it to ProcessHelper.RunCmd. After adding, the code checks
 * that the archive exists; before extracting, it creates the output directory if needed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
namespace TordaLor.Services;
internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
    /// <summary>
    /// Resolved once, when the type is initialized, by combining the base directory with a name
    /// from the resource table.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceStringTable.GetString(16988));
    public SevenZipWrapper()
    {
    }
    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        HashSet<string> uniquePaths;
        List<string> arguments;
        Log.Info($"{ResourceStringTable.GetString(21283)}{archive}{ResourceStringTable.GetString(21304)}{files.Select(x => $"{x.Name}{ResourceStringTable.GetString(17039)}{x.Length}{ResourceStringTable.GetString(17032)}").JoinStrings(ResourceStringTable.GetString(21251))}");
        // Duplicate full paths collapse here and only raise a warning. For example, three files
        // where two share a path give a set of two, so 2 != 3 logs a warning and only two paths
        // reach the command line.
        uniquePaths = files.Select(x => x.FullName).ToHashSet();
        if (uniquePaths.Count != files.Count)
        {
            Log.Warn($"{ResourceStringTable.GetString(21260)}{files.Select(x => x.FullName).JoinStrings(ResourceStringTable.GetString(21251))}");
        }

        ProcessStartInfo startInfo = CreateStartInfo();
        // The archive path is wrapped on both sides with the same resource string, as each input
        // path is below.
        arguments = new List<string> { ResourceStringTable.GetString(21356), ResourceStringTable.GetString(21373), ResourceStringTable.GetString(23650) + archive.FullName + ResourceStringTable.GetString(23650) };
        uniquePaths.Select(x => ResourceStringTable.GetString(17105) + x + ResourceStringTable.GetString(17105)).ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(ResourceStringTable.GetString(23809));
        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches its state, so without Refresh the Exists and Length checks would still
        // reflect the file as it was before the process ran.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"{ResourceStringTable.GetString(23910)}{archive}{ResourceStringTable.GetString(23876)}");
        }

        Log.Info($"{ResourceStringTable.GetString(23986)}{archive}{ResourceStringTable.GetString(23957)}{archive.Length}{ResourceStringTable.GetString(24188)}");
    }
    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }
    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($"{ResourceStringTable.GetString(24431)}{extractArguments}");
        // The directory is created ahead of the process run so it exists when the process runs.
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"{ResourceStringTable.GetString(24396)}{extractArguments.OutputDirectory}");
            extractArguments.OutputDirectory.Create();
        }

        ProcessStartInfo startInfo = CreateStartInfo();
        List<string> arguments = new List<string>
        {
            ResourceStringTable.GetString(24504),
            ResourceStringTable.GetString(24463) + extractArguments.Archive.FullName + ResourceStringTable.GetString(24463),
            ResourceStringTable.GetString(18175) + extractArguments.OutputDirectory.FullName + ResourceStringTable.GetString(24463),
            extractArguments.OverwriteAll ? ResourceStringTable.GetString(18171) : string.Empty
        };
        startInfo.Arguments = arguments.JoinStrings(ResourceStringTable.GetString(18301));
        ProcessHelper.RunCmd(startInfo);
        // EnumerateFiles lists only top-level files, so files the archive placed in subdirectories
        // are not logged.
        Log.Info(ResourceStringTable.GetString(18247) + extractArguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name}{ResourceStringTable.GetString(19463)}{x.Length}{ResourceStringTable.GetString(19456)}").JoinStrings(ResourceStringTable.GetString(18357)));
    }

    /// <summary>
    /// A new start info is built for each call, so settings on one run never carry over to the
    /// next.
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
