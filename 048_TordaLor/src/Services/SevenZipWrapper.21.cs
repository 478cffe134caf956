/*
 * Drives an external archiver executable to pack files into an archive and to unpack an archive
 * into a directory. Both operations build an argument list from looked-up string fragments and
 * join it into one command line. They pass that command line to ProcessHelper.RunCmd on a hidden
 * start info with redirected output, and then log the outcome. Adding checks afterwards that the
 * archive exists, while extracting first creates a missing output directory.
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
    /// Resolved once for the type and anchored to the application base directory, so it does not
    /// depend on the current working directory.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceLookup.GetResourceString(44583));

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"{ResourceLookup.GetResourceString(36125)}{archive}{ResourceLookup.GetResourceString(36135)}{files.Select(DescribeFile).JoinStrings(ResourceLookup.GetResourceString(34801))}");
        // Duplicate full paths collapse in the set, so each distinct path is passed once; for
        // example, three files where two share a path yield two arguments and trigger the warning
        // below.
        HashSet<string> uniquePaths = files.Select(file => file.FullName).ToHashSet();
        if (uniquePaths.Count != files.Count)
        {
            Log.Warn($"{ResourceLookup.GetResourceString(33869)}{files.Select(file => file.FullName).JoinStrings(", ")}");
        }
        ProcessStartInfo processStart = CreateProcessStartInfo();
        List<string> arguments = new()
        {
            ResourceLookup.GetResourceString(33932),
            ResourceLookup.GetResourceString(33978),
            ResourceLookup.GetResourceString(34067) + archive.FullName + ResourceLookup.GetResourceString(34067)
        };
        // Each path is wrapped on both sides by the same looked-up fragment before being added
        // after the fixed leading arguments.
        uniquePaths.Select(path => ResourceLookup.GetResourceString(36277) + path + ResourceLookup.GetResourceString(36277)).ForEach(arguments.Add);
        processStart.Arguments = arguments.JoinStrings(ResourceLookup.GetResourceString(38740));
        ProcessHelper.RunCmd(processStart);
        // FileInfo caches Exists and Length, so without this refresh an archive created by the
        // process could still read as missing or report a stale size.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"{ResourceLookup.GetResourceString(38760)}{archive}{ResourceLookup.GetResourceString(38810)}");
        }
        Log.Info($"{ResourceLookup.GetResourceString(38839)}{archive}{ResourceLookup.GetResourceString(38390)}{archive.Length}{ResourceLookup.GetResourceString(43533)}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        // Delegates to the overload below, taking every other setting from the
        // SevenZipExtractArguments constructor's defaults.
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"{ResourceLookup.GetResourceString(43664)}{arguments}");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"{ResourceLookup.GetResourceString(43780)}{arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }
        ProcessStartInfo processStart = CreateProcessStartInfo();
        List<string> commands = new()
        {
            ResourceLookup.GetResourceString(43923),
            ResourceLookup.GetResourceString(43104) + arguments.Archive.FullName + ResourceLookup.GetResourceString(43104),
            ResourceLookup.GetResourceString(43110) + arguments.OutputDirectory.FullName + ResourceLookup.GetResourceString(43104),
            arguments.OverwriteAll ? ResourceLookup.GetResourceString(43130) : string.Empty
        };
        processStart.Arguments = commands.JoinStrings(ResourceLookup.GetResourceString(43228));
        ProcessHelper.RunCmd(processStart);
        // EnumerateFiles lists only top-level files of the output directory, including any that
        // were there before extraction.
        Log.Info($"{ResourceLookup.GetResourceString(43218)}{arguments.OutputDirectory.EnumerateFiles().Select(DescribeExtractedFile).JoinStrings(ResourceLookup.GetResourceString(43450))}");
    }

    private static string DescribeFile(FileInfo file)
    {
        return $"{file.Name}{ResourceLookup.GetResourceString(36158)}{file.Length}{ResourceLookup.GetResourceString(36130)}";
    }

    private static string DescribeExtractedFile(FileInfo file)
    {
        return $"{file.Name}{ResourceLookup.GetResourceString(34242)}{file.Length}{ResourceLookup.GetResourceString(34247)}";
    }

    /// <summary>
    /// A new instance is made per call because each operation assigns its own Arguments.
    /// </summary>
    private static ProcessStartInfo CreateProcessStartInfo()
    {
        return new(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
