/*
 * Runs an external archiver executable, found in the application's base directory, to add files to
 * an archive or to extract an archive into a directory. Each operation gets a new ProcessStartInfo
 * from CreateStartInfo, joins an argument list into one command line and passes it to
 * ProcessHelper.RunCmd. Adding files checks afterwards that the archive exists, and both
 * operations log the resulting file sizes.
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
    /// Resolved once, when the type is initialized, against the application base directory, so the
    /// executable has to sit alongside the application.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, global::EmbeddedStringTable.llywaorglk(16629));

    public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"{global::EmbeddedStringTable.llywaorglk(21835)}{archive}{global::EmbeddedStringTable.llywaorglk(21658)}{files.Select(static (FileInfo file) => $"{file.Name}{global::EmbeddedStringTable.llywaorglk(16401)}{file.Length}{global::EmbeddedStringTable.llywaorglk(16417)}").JoinStrings(global::EmbeddedStringTable.llywaorglk(21649))}");
        // Full paths are deduplicated, and the set rather than the input list feeds the arguments,
        // so a file listed twice is passed to the tool once.
        HashSet<string> hashSet = files.Select(static (FileInfo file) => file.FullName).ToHashSet();
        if (hashSet.Count != files.Count)
        {
            Log.Warn($"{global::EmbeddedStringTable.llywaorglk(21518)}{files.Select(static (FileInfo file) => file.FullName)}");
        }

        ProcessStartInfo processStartInfo = CreateStartInfo();
        List<string> list = new List<string>
        {
            global::EmbeddedStringTable.llywaorglk(21553),
            global::EmbeddedStringTable.llywaorglk(21583),
            global::EmbeddedStringTable.llywaorglk(21596) + archive.FullName + global::EmbeddedStringTable.llywaorglk(21596)
        };
        // Each path is wrapped in the same delimiter string on both sides, so a path containing
        // spaces stays one argument.
        hashSet.Select(static (string path) => global::EmbeddedStringTable.llywaorglk(18293) + path + global::EmbeddedStringTable.llywaorglk(18293)).ForEach(list.Add);
        processStartInfo.Arguments = list.JoinStrings(global::EmbeddedStringTable.llywaorglk(23457));
        ProcessHelper.RunCmd(processStartInfo);
        // FileInfo caches Exists and Length from its first query, so refreshing picks up what the
        // external process just wrote instead of stale state.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"{global::EmbeddedStringTable.llywaorglk(24096)}{archive}{global::EmbeddedStringTable.llywaorglk(24068)}");
        }

        Log.Info($"{global::EmbeddedStringTable.llywaorglk(24130)}{archive}{global::EmbeddedStringTable.llywaorglk(24169)}{archive.Length}{global::EmbeddedStringTable.llywaorglk(23967)}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        // Packs both values into SevenZipExtractArguments so that both overloads share one code
        // path.
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info($"{global::EmbeddedStringTable.llywaorglk(23717)}{arguments}");
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info($"{global::EmbeddedStringTable.llywaorglk(17318)}{arguments.OutputDirectory}");
            arguments.OutputDirectory.Create();
        }

        ProcessStartInfo processStartInfo = CreateStartInfo();
        List<string> list = new List<string>
        {
            global::EmbeddedStringTable.llywaorglk(17355),
            global::EmbeddedStringTable.llywaorglk(17353) + arguments.Archive.FullName + global::EmbeddedStringTable.llywaorglk(17353),
            global::EmbeddedStringTable.llywaorglk(17351) + arguments.OutputDirectory.FullName + global::EmbeddedStringTable.llywaorglk(17353),
            arguments.OverwriteAll ? global::EmbeddedStringTable.llywaorglk(17347) : string.Empty
        };
        processStartInfo.Arguments = list.JoinStrings(global::EmbeddedStringTable.llywaorglk(17386));
        ProcessHelper.RunCmd(processStartInfo);
        // EnumerateFiles with no search option lists only the top level of the output directory,
        // so files extracted into subfolders are not logged.
        Log.Info(global::EmbeddedStringTable.llywaorglk(16861) + arguments.OutputDirectory.EnumerateFiles().Select(static (FileInfo x) => $"{x.Name}{global::EmbeddedStringTable.llywaorglk(17781)}{x.Length}{global::EmbeddedStringTable.llywaorglk(17545)}").JoinStrings(global::EmbeddedStringTable.llywaorglk(16881)));
    }

    /// <summary>
    /// Every call returns a new instance with no window and both output streams redirected, so
    /// setting Arguments for one run does not affect another.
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
