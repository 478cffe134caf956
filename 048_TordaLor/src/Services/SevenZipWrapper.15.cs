/*
 * Runs an external archiver executable, found in the application's base directory, to add files to
 * an archive or to extract an archive into a directory. Each operation gets a fresh hidden
 * ProcessStartInfo, joins its argument list into one command line, runs it through RunCmd and logs
 * the outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Common;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringResources.GetString(574));

public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
{
    Log.Info(StringResources.GetString(5561) + archive + StringResources.GetString(5527) + string.Join(StringResources.GetString(5604), files.Select(file => file.Name + StringResources.GetString(268) + file.Length + StringResources.GetString(730))));
    // Duplicate full paths collapse here, so each file is passed once.
    var fullPaths = files.Select(file => file.FullName).ToHashSet();
    // With three files where two share a FullName, Count is 2 against 3: a warning is logged and
    // archiving continues with two paths.
    if (fullPaths.Count != files.Count)
    {
        Log.Warn(StringResources.GetString(5603) + string.Join(", ", files.Select(file => file.FullName)));
    }

    var psi = PrepareProcessStartInfo();
    var args = new List<string>
    {
        StringResources.GetString(5368),
        StringResources.GetString(6927),
        StringResources.GetString(6935) + archive.FullName + StringResources.GetString(6935),
    };
    // Each distinct path is quoted and appended after the fixed arguments.
    fullPaths.Select(path => StringResources.GetString(2010) + path + StringResources.GetString(2010)).ForEach(args.Add);
    psi.Arguments = string.Join(StringResources.GetString(7102), args);
    psi.RunCmd(null);
    // FileInfo caches Exists and Length, so without Refresh a newly written archive could still
    // read as missing.
    archive.Refresh();
    if (!archive.Exists)
    {
        throw new FileNotFoundException(StringResources.GetString(7042) + archive + StringResources.GetString(7527));
    }

    Log.Info(StringResources.GetString(7489) + archive + StringResources.GetString(7590) + archive.Length + StringResources.GetString(7615));
}

public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
{
    ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
}

public void ExtractArchive(SevenZipExtractArguments arguments)
{
    Log.Info(StringResources.GetString(865) + arguments);
    // Created before the process runs so the extraction target exists.
    if (!arguments.OutputDirectory.Exists)
    {
        Log.Info(StringResources.GetString(956) + arguments.OutputDirectory);
        arguments.OutputDirectory.Create();
    }

    var psi = PrepareProcessStartInfo();
    // When OverwriteAll is false, the last entry is an empty string, which still adds a trailing
    // separator to the joined line.
    var args = new List<string>
    {
        StringResources.GetString(924),
        StringResources.GetString(922) + arguments.Archive.FullName + StringResources.GetString(922),
        StringResources.GetString(920) + arguments.OutputDirectory.FullName + StringResources.GetString(922),
        arguments.OverwriteAll ? StringResources.GetString(916) : string.Empty
    };
    psi.Arguments = string.Join(StringResources.GetString(1002), args);
    psi.RunCmd(null);
    // EnumerateFiles lists only top-level files, including any present before extraction.
    Log.Info(StringResources.GetString(1000) + string.Join(StringResources.GetString(988), arguments.OutputDirectory.EnumerateFiles().Select(file => file.Name + StringResources.GetString(1547) + file.Length + StringResources.GetString(1542))));
}

private static ProcessStartInfo PrepareProcessStartInfo()
{
    return new ProcessStartInfo(SevenZipExecutablePath)
    {
        WindowStyle = ProcessWindowStyle.Hidden,
        CreateNoWindow = true,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
    };
}
}
