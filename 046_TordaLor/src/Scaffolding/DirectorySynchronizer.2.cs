/*
 * Mirrors every file under a source directory tree into a destination tree, copying only files
 * judged new or changed, and logs a padded text table of each file's action. CopyIfDifferent
 * drives the flow: it checks for a copy_report.csv marker in the destination, lets
 * CopyIfDifferentCore build one SyncEntry per source file, renders and logs the table, copies
 * through ReportCopiedData, then writes the marker. MD5 comparison runs only when the marker
 * already exists; otherwise every entry is "Can't compare" and nothing is copied on that call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class DirectorySynchronizer
{
    private static readonly IFluentLog Log = typeof(DirectorySynchronizer).PrepareLogger();

    public static bool CopyIfDifferent(DirectoryInfo source, DirectoryInfo destination)
    {
        if (source == null)
        {
            throw new ArgumentNullException("source");
        }
        if (destination == null)
        {
            throw new ArgumentNullException("destination");
        }

        // The destination is created first so that the marker path and later copies have a parent
        // directory.
        destination.Create();
        var csvPath = new FileInfo(Path.Combine(destination.FullName, "copy_report.csv"));
        // The marker is checked before this run rewrites it, so a first call only records a
        // timestamp and the second call is the first to compare and copy.
        var csvExists = csvPath.Exists;
        var report = CopyIfDifferentCore(source, destination, csvExists);
        var totalStats = new[] { "Action", "RelativePath", "Size", "CreatedAt", "ModifiedAt", "SrcHash", "DstHash" };
        var totals = RenderTableWithPadding(totalStats, report.Select(x => new[] { x.Action, x.RelativePath, x.Size, x.CreatedAt, x.ModifiedAt, x.SrcHash, x.DstHash }));
        Log.Info($"Copy report for (src:{source.FullName}, dst:{destination.FullName}): \r\n{totals}");
        var isDataCopied = ReportCopiedData(report, Log);
        var now = DateTimeOffset.Now;
        // The marker content is the current local time at minute resolution; it is written even
        // when nothing was copied.
        var fileNowPath = now.ToString("yyyy-MM-dd_HH-mm");
        WriteNeededFile(csvPath, fileNowPath, Log);
        return isDataCopied;
    }

    /// <summary>
    /// Builds entries in the order GetFilesSafe returns files, mapping each to the same relative
    /// path under the destination. Size is a human-readable string from ByteSizeLib, and the times
    /// are the source file's local creation and last-write times in invariant culture.
    /// </summary>
    private static IReadOnlyList<SyncEntry> CopyIfDifferentCore(DirectoryInfo source, DirectoryInfo destination, bool shouldHash)
    {
        var results = new List<SyncEntry>();
        var files = source.GetFilesSafe("*", SearchOption.AllDirectories);
        for(var index = 0; index < files.Length; index++)
        {
            var srcFile = files[index];
            var relativePath = Path.GetRelativePath(source.FullName, srcFile.FullName);
            var dstFile = new FileInfo(Path.Combine(destination.FullName, relativePath));
            var size = ByteSizeLib.ByteSize.FromBytes(srcFile.Length);
            var sizeMb = size.ToString();

            var srcHash = shouldHash ? GetMd5Core(srcFile) : "n/a";
            var dstHash = dstFile.Exists 
                ? (shouldHash ? GetMd5Core(dstFile) : "n/a")
                : "n/a";
            // "OK" needs equal hashes, compared case-insensitively, and equal lengths; a missing
            // destination is "NEW". Because a failed hash is "-", two unreadable files of equal
            // length come out "OK", while one unreadable side gives "CHANGED".
            var action = shouldHash
                ? dstFile.Exists ? 
                        string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase) && srcFile.Length == dstFile.Length
                            ? "OK"
                            : "CHANGED"
                    : "NEW"
                : "Can't compare";
            results.Add(new SyncEntry(srcFile, dstFile, relativePath, sizeMb, srcFile.CreationTime.ToString(CultureInfo.InvariantCulture), srcFile.LastWriteTime.ToString(CultureInfo.InvariantCulture), srcHash, dstHash, action));
        }

        return results;
    }

    private static bool ReportCopiedData(IEnumerable<SyncEntry> dstSummary, IFluentLog log)
    {
        bool result = false;
        // Only entries whose Action is "NEW" or "CHANGED" are copied. The result is true
        // only if at least one such entry was copied.
        foreach (var entry in dstSummary.Where(x => x.Action == "NEW" || x.Action == "CHANGED"))
        {
            entry.Destination.Directory.Create();
            if (log.IsDebugEnabled)
            {
                log.Debug($"Copying {entry.RelativePath} from:{entry.Source.FullName} -> to:{entry.Destination.FullName}");
            }
            // Nothing is caught here, so if a copy throws, later entries are not copied and the
            // marker is not written.
            entry.Source.CopyToUsingStreams(entry.Destination.FullName, true, 80 * 1024);

            result = true;
        }

        return result;
    }

    /// <summary>
    /// Returns the digest as 32 uppercase hex characters with BitConverter's dashes removed; any
    /// failure opening or reading the file gives "-".
    /// </summary>
    private static string GetMd5Core(FileInfo file)
    {
        try
        {
            using var md5 = MD5.Create();
            using var stream = file.OpenRead();
            var retVal = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            return retVal;
        }
        catch
        {
            return "-";
        }                
    }

    /// <summary>
    /// Each column's width is the longest of its header and its cells; cells beyond the header
    /// count are dropped and missing cells print empty. The header and first column are
    /// left-aligned with a two-space gap, other columns right-aligned, so "1 KB" in a width-6
    /// column prints as two spaces, "1 KB", then the gap.
    /// </summary>
    private static string RenderTableWithPadding(IEnumerable<string> header, IEnumerable<IEnumerable<string>> rows)
    {
        var HEADER = new List<string>(header);
        var ROWS = rows.Select(x => new List<string>(x)).ToList();
        int[] maxLengths = new int[HEADER.Count];
        for (var i = 0; i < HEADER.Count; i++)
        {
            maxLengths[i] = HEADER[i]?.Length ?? 0;
        }

        foreach (var rowData in ROWS)
        {
            for (var i = 0; i < HEADER.Count && i < rowData.Count; i++)
            {
                maxLengths[i] = Math.Max(maxLengths[i], rowData[i]?.Length ?? 0);
            }
        }
        var result = new StringBuilder();

        // Add header
        for (var i = 0; i < HEADER.Count; i++)
        {
            var headerValue = HEADER[i] ?? string.Empty;
            result.Append(headerValue.PadRight(maxLengths[i] + 2));
        }
        result.AppendLine();
        for (var i = 0; i < HEADER.Count; i++)
        {
            result.Append(new string('-', maxLengths[i])).Append("  ");
        }
        result.AppendLine();
        // Add rows
        foreach (var rowData in ROWS)
        {
            for (var i = 0; i < HEADER.Count; i++)
            {
                var rowValue = i >= rowData.Count ? string.Empty : rowData[i];
                rowValue ??= string.Empty;
                if (i == 0)
                {
                    result.Append(rowValue.PadRight(maxLengths[i] + 2));
                }
                else
                {
                    result.Append(rowValue.PadLeft(maxLengths[i])).Append("  ");
                }
            }
            result.AppendLine();
        }

        return result.ToString();
    }

    /// <summary>
    /// Overwrites the whole file with the content; any exception is logged as a warning and
    /// swallowed, so a failed write leaves CopyIfDifferent's return value unchanged.
    /// </summary>
    private static void WriteNeededFile(FileInfo dstFileInfo, string content, IFluentLog log)
    {
        try
        {
            dstFileInfo.Directory.Create();
            File.WriteAllText(dstFileInfo.FullName, content);
            if (log.IsDebugEnabled)
            {
                log.Debug($"Copy file written to {dstFileInfo.FullName}:\n{content}");
            }
        }
        catch (Exception ex)
        {
            log.Warn($"Failed to write copy file to {dstFileInfo.FullName}: {ex.Message}");
        }
    }

    /// <summary>
    /// One report row: Source and Destination are used for copying, Action decides whether the file
    /// is copied, and the other strings only fill the table.
    /// </summary>
    private record SyncEntry(
        FileInfo Source,
        FileInfo Destination,
        string RelativePath,
        string Size,
        string CreatedAt,
        string ModifiedAt,
        string SrcHash,
        string DstHash,
        string Action);
}
