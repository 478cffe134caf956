/*
 * Mirrors every file under a source directory into a destination directory and reports what it
 * did. SyncDirectories builds one entry per source file, logs those entries as a text table,
 * copies the entries marked for copying and finally writes a timestamp into a marker file in the
 * destination. File hashing and skipping of identical files happen only when that marker file
 * already exists. So the first run into an empty destination copies everything unverified, and
 * later runs compare hashes once the marker has been written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class DirectorySyncer
{
    private static readonly IFluentLog Log = typeof(DirectorySyncer).PrepareLogger();

    public static bool SyncDirectories(this DirectoryInfo src, DirectoryInfo dstDir)
    {
        if (src == null)
        {
            throw new ArgumentNullException(nameof(src));
        }
        if (dstDir == null)
        {
            throw new ArgumentNullException(nameof(dstDir));
        }

        // The destination must exist before the marker file inside it is checked and before any
        // relative paths are joined onto it.
        dstDir.Create();

        var generateReport = new FileInfo(Path.Combine(dstDir.FullName, "__destination_directory_report__.txt"));
        // Whether the marker exists decides all hashing below; without it no file is hashed and
        // every file gets copied.
        var shouldGenerateReport = generateReport.Exists;

        // The list is read twice, once for the log table and once for the copy, so building it
        // fully here avoids hashing files twice.
        var files = EnumerateAllFilesInside(src, dstDir, shouldGenerateReport);

        var columnNames = new[] { "Action", "Path", "Size", "Created", "Modified", "Source hash", "Destination hash" };
        var report = BuildReport(columnNames, files.Select(x => new[] { x.Action, x.RelativePath, x.Size, x.CreatedAt, x.ModifiedAt, x.SrcHash, x.DstHash }));
        Log.Info($"Syncing {src.FullName} to {dstDir.FullName}, report:\n" + report);
        
        var result = ApplyCopy(files, Log);
            
        // Round-trip "O" format, so the marker holds only the time of this sync and not the logged
        // table.
        var reportTime = DateTimeOffset.Now.ToString("O");
        WriteReport(generateReport, reportTime, Log);
        return result;
    }

    private static IReadOnlyList<FileCopyEntry> EnumerateAllFilesInside(DirectoryInfo src, DirectoryInfo dstDir, bool shouldGenerateReport)
    {
        var result = new List<FileCopyEntry>();
        var source = src.GetFilesSafe("*", SearchOption.AllDirectories);
        for (var i = 0; i < source.Length; i++)
        {
            var srcFileInfo = source[i];
            // A source file at src/a/b.txt gives "a/b.txt", which is joined under the destination
            // to find its counterpart.
            var relativePath = Path.GetRelativePath(src.FullName, srcFileInfo.FullName);
            var dstFileInfo = new FileInfo(Path.Combine(dstDir.FullName, relativePath));
            var size = ByteSize.FromBytes(srcFileInfo.Length).ToString();

            var srcHash = shouldGenerateReport ? CalculateMD5(srcFileInfo) : "skipped";
            string dstHash;
            // A missing destination file is reported as "missing" even when hashing is off.
            if (!dstFileInfo.Exists)
            {
                dstHash = "missing";
            }
            else
            {
                dstHash = shouldGenerateReport ? CalculateMD5(dstFileInfo) : "skipped";
            }

            string action;
            if (!shouldGenerateReport)
            {
                action = "Copy (not verified)";
            }
            else if (!dstFileInfo.Exists)
            {
                action = "Copy (new)";
            }
            else
            {
                // A file counts as changed when either the hash text or the byte length differs;
                // if both hashes failed they are both "-", so only the lengths decide.
                action = !string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase) || srcFileInfo.Length != dstFileInfo.Length ? "Copy (changed)" : "Skip (same)";
            }

            result.Add(new FileCopyEntry(srcFileInfo, dstFileInfo, relativePath, size, srcFileInfo.CreationTime.ToString(CultureInfo.InvariantCulture), srcFileInfo.LastWriteTime.ToString(CultureInfo.InvariantCulture), srcHash, dstHash, action));
        }
        return result;
    }

    private static bool ApplyCopy(IEnumerable<FileCopyEntry> report, IFluentLog log)
    {
        var result = false;
        // Only "Copy (new)", "Copy (changed)" and "Copy (not verified)" pass this filter; "Skip
        // (same)" entries are left alone.
        foreach (var file in report.Where(x => x.Action.StartsWith("Copy", StringComparison.OrdinalIgnoreCase)))
        {
            // Nested relative paths need their destination subfolders created before copying.
            file.Destination.Directory.Create();
            if (log.IsDebugEnabled) log.Debug($"Copying {file.RelativePath}: {file.Source.FullName} -> {file.Destination.FullName}");
            file.Source.CopyToUsingStreams(file.Destination.FullName, true, 81920);
            // The result is true when at least one file was copied, and false when every file was
            // skipped or there were none.
            result = true;
        }

        return result;
    }

    private static string CalculateMD5(FileInfo src)
    {
        try
        {
            using (var srcMD5 = MD5.Create())
            using (var bstream = src.OpenRead())
            {
                // Hex digest without dashes, compared case-insensitively by the caller.
                return BitConverter.ToString(srcMD5.ComputeHash(bstream)).Replace("-", string.Empty);
            }
        }
        catch
        {
            // Any read failure yields "-" instead of failing the whole sync.
            return "-";
        }
    }

    private static string BuildReport(IEnumerable<string> columnNames, IEnumerable<IEnumerable<string>> data)
    {
        var columns = columnNames.ToList();
        var allLines = data.Select(x => x.ToList()).ToList();
        // Each width is the longest of the header and all cells in that column; for "Action" with
        // a cell "Copy (new)" the width is 10 rather than 6.
        var lengths = new int[columns.Count];
        for (var i = 0; i < columns.Count; i++)
        {
            lengths[i] = columns[i]?.Length ?? 0;
        }
        foreach (var row in allLines)
        {
            for (int i = 0; i < columns.Count && i < row.Count; i++)
            {
                lengths[i] = Math.Max(lengths[i], row[i]?.Length ?? 0);
            }
        }

        var stringBuilder = new StringBuilder();
        for (var i = 0; i < columns.Count; i++)
        {
            var column = columns[i] ?? string.Empty;
            // Headers are left-aligned and padded two past the width, so "Action" becomes 12
            // characters wide.
            stringBuilder.Append(column.PadRight(lengths[i] + 2));
        }
        stringBuilder.AppendLine();
        for (var i = 0; i < columns.Count; i++)
        {
            stringBuilder.Append(new string('-', lengths[i])).Append(' ');
        }
        stringBuilder.AppendLine();
        foreach (var row in allLines)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                // Rows shorter than the header list are padded with empty cells; null cells print
                // as empty.
                var cell = i >= row.Count ? string.Empty : row[i] ?? string.Empty;
                if (i == 0)
                {
                    // The first column is left-aligned like its header, while the other columns
                    // are right-aligned with one trailing space.
                    stringBuilder.Append(cell.PadRight(lengths[i] + 2));
                }
                else
                {
                    stringBuilder.Append(cell.PadLeft(lengths[i])).Append(' ');
                }
            }
            stringBuilder.AppendLine();
        }

        return stringBuilder.ToString();
    }
    
    private static void WriteReport(FileInfo reportFile, string reportContents, IFluentLog log)
    {
        try
        {
            // Failures here are only logged as warnings, so a sync that copied files still returns
            // its result.
            reportFile.Directory.Create();
            File.WriteAllText(reportFile.FullName, reportContents);
            if (log.IsDebugEnabled) log.Debug($"Report generated: {reportFile.FullName} ({reportContents})");
        }
        catch (Exception ex)
        {
            log.Warn("Failed to write destination directory report at " + reportFile.FullName + ", reason: " + ex.Message);
        }
    }
    
    private record FileCopyEntry(FileInfo Source, FileInfo Destination, string RelativePath, string Size, string CreatedAt, string ModifiedAt, string SrcHash, string DstHash, string Action);
}
