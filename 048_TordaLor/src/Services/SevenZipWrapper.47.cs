/*
 * Runs an external archiver executable as a hidden child process to pack files into an archive or
 * unpack one into a directory. Both operations build a fresh start-info from the shared executable
 * path, assemble a list of argument strings, join it into one command line and hand it to
 * ProcessHelper.RunCmd. Afterwards they check or log the result on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
    /// <summary>
    /// Resolved once per type load: the application's base directory combined with a
    /// resource-supplied file name, so the executable is expected beside the application.
    /// </summary>
    private static readonly string ExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceStrings.GetResourceString(41584));

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"7Zip Add To Archive command: {archive} <= {files.Select(x => $"{x.Name}{ResourceStrings.GetResourceString(34103)}{x.Length}{ResourceStrings.GetResourceString(34077)}").JoinStrings(ResourceStrings.GetResourceString(34089))}");
        // Full paths collapse through the set, so a file listed twice is passed to the archiver
        // only once. A count mismatch only logs a warning and does not stop the call.
        var fileNames = files.Select(x => x.FullName).ToHashSet();
        if (fileNames.Count != files.Count)
        {
            Log.Warn($@"Duplicate files detected in list of files to include into archive.
{files.Select(x => x.FullName).JoinStrings(Environment.NewLine)}");
        }

        var processStartInfo = PrepareProcessStartInfo();
        var commandLineArgs = new List<string>
        {
            ResourceStrings.GetResourceString(34178),
            ResourceStrings.GetResourceString(34176),
            ResourceStrings.GetResourceString(34186) + archive.FullName + ResourceStrings.GetResourceString(34186)
        };
        // Each distinct path becomes one argument, wrapped on both sides by the same resource
        // string and appended after the three fixed arguments, in the set's enumeration order.
        fileNames
            .Select(y => ResourceStrings.GetResourceString(35413) + y + ResourceStrings.GetResourceString(35413))
            .ForEach(commandLineArgs.Add);
        processStartInfo.Arguments = commandLineArgs.JoinStrings(ResourceStrings.GetResourceString(34213));
        ProcessHelper.RunCmd(processStartInfo);
       
        // FileInfo caches Exists and Length from before the process ran. Without Refresh, a newly
        // written archive could read as missing or report a stale size.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"Archive was not created, check logs for details. Archive: {archive}");
        }
        Log.Info($"Created archive. Archive: {archive}, new file size: {archive.Length}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

        
    public void ExtractArchive(SevenZipExtractArguments extractArguments)
    {
        Log.Info($"Extract command: {extractArguments}");
        // The directory is created before the process starts, so the archiver always receives an
        // existing output path.
        if (!extractArguments.OutputDirectory.Exists)
        {
            Log.Info($"Output directory does not exists, creating: {extractArguments.OutputDirectory}"); 
            extractArguments.OutputDirectory.Create();
        }
        var processStartInfo = PrepareProcessStartInfo();
        var commandLineArgs = new List<string>
        {
            ResourceStrings.GetResourceString(35068),
            ResourceStrings.GetResourceString(37487) + extractArguments.Archive.FullName + ResourceStrings.GetResourceString(37487),
            ResourceStrings.GetResourceString(37485) + extractArguments.OutputDirectory.FullName + ResourceStrings.GetResourceString(37487),
            extractArguments.OverwriteAll ? ResourceStrings.GetResourceString(36967) : string.Empty
        };
        processStartInfo.Arguments = commandLineArgs.JoinStrings(ResourceStrings.GetResourceString(38511));
        ProcessHelper.RunCmd(processStartInfo);
        // EnumerateFiles without options lists only the top level, so files extracted into
        // subdirectories do not appear in this log line.
        Log.Info(ResourceStrings.GetResourceString(38632) + extractArguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name}{ResourceStrings.GetResourceString(36693)}{x.Length}{ResourceStrings.GetResourceString(36721)}").JoinStrings(ResourceStrings.GetResourceString(38196)));
    }

    /// <summary>
    /// Each call gets a new instance, so setting Arguments for one operation never carries over to
    /// another.
    /// </summary>
    private static ProcessStartInfo PrepareProcessStartInfo()
    {
        return new ProcessStartInfo(ExecutablePath)
            {
                WindowStyle = ProcessWindowStyle.Hidden, 
                CreateNoWindow = true, 
                RedirectStandardOutput = true, 
                RedirectStandardError = true,
            };
    }

}
