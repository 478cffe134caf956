using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

    /// <summary>
    /// The executable path is resolved once per process, relative to the application's base
    /// directory, so it does not depend on the current working directory.
    /// </summary>
    private static readonly string SevenZipExecutablePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, global::ObfuscatedStringTable.ojytgwbcwc(44198));

    public SevenZipWrapper()
    {
    }

    /// <summary>
    /// Builds one archiver command line from the deduplicated input paths, runs it to completion,
    /// then checks the output file itself rather than relying on the process result.
    /// </summary>
    public void AddToArchive(System.IO.FileInfo outputArchive, IReadOnlyList<System.IO.FileInfo> files)
    {
        Log.Info(global::ObfuscatedStringTable.ojytgwbcwc(33651) + outputArchive + global::ObfuscatedStringTable.ojytgwbcwc(33636) + string.Join(global::ObfuscatedStringTable.ojytgwbcwc(33647), Enumerable.Select(files, x => x.Name + global::ObfuscatedStringTable.ojytgwbcwc(35384) + x.Length + global::ObfuscatedStringTable.ojytgwbcwc(35538))));
        // Duplicates are detected by full path, so two FileInfo objects for the same file count
        // once; for example, three inputs with two identical paths give a set of 2, log the
        // warning below and add two entries.
        HashSet<string> uniquePaths = Enumerable.ToHashSet(Enumerable.Select(files, x => x.FullName));
        if (uniquePaths.Count != files.Count)
        {
            Log.Warn(global::ObfuscatedStringTable.ojytgwbcwc(33616) + string.Join(global::ObfuscatedStringTable.ojytgwbcwc(33647), Enumerable.Select(files, x => x.FullName)));
        }
        ProcessStartInfo startInfo = CreateStartInfo();
        List<string> arguments = new List<string>
        {
            global::ObfuscatedStringTable.ojytgwbcwc(33456),
            global::ObfuscatedStringTable.ojytgwbcwc(39249),
            global::ObfuscatedStringTable.ojytgwbcwc(39236) + outputArchive.FullName + global::ObfuscatedStringTable.ojytgwbcwc(39236)
        };
        // Each unique path becomes its own argument, wrapped in the same fixed prefix and suffix;
        // set order, not input order, decides argument order.
        TordaLor.Scaffolding.EnumerableExtensions.ForEach<string>(Enumerable.Select(uniquePaths, x => global::ObfuscatedStringTable.ojytgwbcwc(35352) + x + global::ObfuscatedStringTable.ojytgwbcwc(35352)), arguments.Add);
        startInfo.Arguments = string.Join(global::ObfuscatedStringTable.ojytgwbcwc(39238), arguments);
        ProcessHelper.RunCmd(startInfo);
        // FileInfo caches Exists and Length from when it was first read, so without Refresh the
        // check below could see the state from before the process ran.
        outputArchive.Refresh();
        if (!outputArchive.Exists)
        {
            throw new System.IO.FileNotFoundException(global::ObfuscatedStringTable.ojytgwbcwc(39084) + outputArchive + global::ObfuscatedStringTable.ojytgwbcwc(39240));
        }
        Log.Info(global::ObfuscatedStringTable.ojytgwbcwc(39122) + outputArchive + global::ObfuscatedStringTable.ojytgwbcwc(39117) + outputArchive.Length + global::ObfuscatedStringTable.ojytgwbcwc(38964));
    }

    /// <summary>
    /// Convenience overload that forwards to the argument-object version with its default settings.
    /// </summary>
    public void ExtractArchive(System.IO.FileInfo archive, System.IO.DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments arguments)
    {
        Log.Info(global::ObfuscatedStringTable.ojytgwbcwc(39746) + arguments);
        // The output directory is created before the process starts, so extraction always has an
        // existing target.
        if (!arguments.OutputDirectory.Exists)
        {
            Log.Info(global::ObfuscatedStringTable.ojytgwbcwc(39566) + arguments.OutputDirectory);
            arguments.OutputDirectory.Create();
        }
        ProcessStartInfo startInfo = CreateStartInfo();
        List<string> list = new List<string>
        {
            global::ObfuscatedStringTable.ojytgwbcwc(39659),
            global::ObfuscatedStringTable.ojytgwbcwc(39661) + arguments.Archive.FullName + global::ObfuscatedStringTable.ojytgwbcwc(39661),
            global::ObfuscatedStringTable.ojytgwbcwc(39663) + arguments.OutputDirectory.FullName + global::ObfuscatedStringTable.ojytgwbcwc(39661),
            arguments.OverwriteAll ? global::ObfuscatedStringTable.ojytgwbcwc(39491) : string.Empty
        };
        startInfo.Arguments = string.Join(global::ObfuscatedStringTable.ojytgwbcwc(37688), list);
        ProcessHelper.RunCmd(startInfo);
        // Only files directly in the output directory are listed; files in subdirectories are left
        // out of this log line.
        Log.Info(global::ObfuscatedStringTable.ojytgwbcwc(37646) + string.Join(global::ObfuscatedStringTable.ojytgwbcwc(44446), Enumerable.Select(arguments.OutputDirectory.EnumerateFiles(), x => x.Name + global::ObfuscatedStringTable.ojytgwbcwc(34220) + x.Length + global::ObfuscatedStringTable.ojytgwbcwc(34291))));
    }

    /// <summary>
    /// Each call returns a new ProcessStartInfo, so arguments set by one operation never leak into
    /// another; the process runs without a visible window and with both output streams redirected.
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
