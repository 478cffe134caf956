/*
 * Adds files to an archive or extracts one by running an external executable that sits in the
 * application's base directory. Each operation builds a ProcessStartInfo from CreateStartInfo,
 * composes an argument list from looked-up strings and paths, and runs it through
 * ProcessHelper.RunCmd. After the process ends, the result is checked or logged. The two-parameter
 * ExtractArguments overload wraps its inputs so both extract paths share one implementation.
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
    /// Resolved once for the type from the base directory and a looked-up file name; every process
    /// this class starts uses this path.
    /// </summary>
    private static readonly string SevenZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LocalizedStrings.GetString(47614));

    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> filesToAdd)
    {
        Log.Info($"{LocalizedStrings.GetString(38551)}{archive}{LocalizedStrings.GetString(38604)}{filesToAdd.Select(file => $"{file.Name}{LocalizedStrings.GetString(38586)}{file.Length}{LocalizedStrings.GetString(40788)}").JoinStrings(LocalizedStrings.GetString(38597))}");
            
        // The set of full paths drops repeated entries so each file is passed once; for example,
        // three entries with two identical paths give two arguments, and the warning below fires
        // because 2 differs from 3.
        var distinctFiles = filesToAdd.Select(file => file.FullName).ToHashSet();
        if (distinctFiles.Count != filesToAdd.Count)
        {
            Log.Warn($"{LocalizedStrings.GetString(40811)}{filesToAdd.Select(file => file.FullName)}");
        }
        var startInfo = CreateStartInfo();

        var cmd = new List<string> {LocalizedStrings.GetString(40587), LocalizedStrings.GetString(40489), LocalizedStrings.GetString(40495) + archive.FullName + LocalizedStrings.GetString(40495)};
        distinctFiles.Select(fileName => LocalizedStrings.GetString(40591) + fileName + LocalizedStrings.GetString(40591)).ForEach(cmd.Add);
        startInfo.Arguments = string.Join(LocalizedStrings.GetString(40481), cmd);
        ProcessHelper.RunCmd(startInfo);
            
        // FileInfo caches Exists and Length from before the process ran, so without Refresh the
        // check and the logged size could be stale.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException(LocalizedStrings.GetString(40502) + archive + LocalizedStrings.GetString(34440));
        }

        Log.Info($"{LocalizedStrings.GetString(34465)}{archive}{LocalizedStrings.GetString(34520)}{archive.Length}{LocalizedStrings.GetString(34513)}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo destination)
    {
        // Wraps the archive and destination in SevenZipExtractArguments so both overloads run the
        // same code.
        ExtractArchive(new SevenZipExtractArguments(archive, destination));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"{LocalizedStrings.GetString(35255)}{args}");
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"{LocalizedStrings.GetString(35315)}{args.OutputDirectory}");
            // The missing output directory is created before the process runs.
            args.OutputDirectory.Create();
        }

        var startInfo = CreateStartInfo();

        var commandLineArgs = new List<string>
        {
            LocalizedStrings.GetString(47085),
            LocalizedStrings.GetString(47098) + args.Archive.FullName + LocalizedStrings.GetString(47098),
            LocalizedStrings.GetString(46717) + args.OutputDirectory.FullName + LocalizedStrings.GetString(47098),
            args.OverwriteAll ? LocalizedStrings.GetString(46705) : string.Empty
        };
        startInfo.Arguments = commandLineArgs.JoinStrings(LocalizedStrings.GetString(46710));
        ProcessHelper.RunCmd(startInfo);

        // Lists only top-level files of the output directory, including any that were there before
        // the extraction.
        Log.Info(LocalizedStrings.GetString(47496) + args.OutputDirectory.EnumerateFiles().Select(file => $"{file.Name}{LocalizedStrings.GetString(40611)}{file.Length}{LocalizedStrings.GetString(40470)}").JoinStrings(LocalizedStrings.GetString(47524)));
    }

    private static ProcessStartInfo CreateStartInfo()
    {
        // The hidden window and CreateNoWindow keep a console from appearing, and both output
        // streams are redirected away from the console.
        return new ProcessStartInfo(SevenZip)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
