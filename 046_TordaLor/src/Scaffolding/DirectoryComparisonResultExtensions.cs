/*
 * Mirrors a source directory tree into a destination directory and reports on each file. ApplyTo
 * builds one ReportEntry per source file, logs them as a text table, copies the entries marked NEW
 * or DIFF, and then writes a timestamp to a report file in the destination. Whether content hashes
 * are computed depends on that report file already existing when ApplyTo starts. The method
 * returns whether at least one file was copied.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using ByteSizeLib;
using TordaLor.Logging;
using System.Security.Cryptography;

namespace TordaLor.Scaffolding;

internal static class DirectoryComparisonResultExtensions
{
    private static readonly IFluentLog Log = typeof(DirectoryComparisonResultExtensions).PrepareLogger();
    
    /// <summary>
    /// One row of the report, keeping the matched source and destination files so CopyFiles can act
    /// on them without resolving paths again.
    /// </summary>
    private record ReportEntry(
        FileInfo Source,
        FileInfo Destination,
        string RelativePath,
        string Size,
        string CreatedAt,
        string ModifiedAt,
        string SrcHash,
        string DstHash,
        string Action);

    public static bool ApplyTo(
        this DirectoryInfo sourceDirectory,
        DirectoryInfo destinationDirectory)
    {
        if (sourceDirectory == null)
        {
            throw new ArgumentNullException(nameof(sourceDirectory));
        }

        if (destinationDirectory == null)
        {
            throw new ArgumentNullException(nameof(destinationDirectory));
        }
        
        // Created before the report file is checked so the destination exists for both the copy
        // and the later write.
        destinationDirectory.Create();
        
        var tableReportFile = new FileInfo(Path.Combine(destinationDirectory.FullName, "report-table.txt"));
        // The file's presence is read once at the start, so the write at the end of this call only
        // affects the next run.
        var tableReportExists = tableReportFile.Exists;
        // Without the report file, every action is "#" and CopyFiles copies nothing on this run.
        var entries = BuildReportEntries(sourceDirectory, destinationDirectory, includeHashes: tableReportExists);
        
        var tableReport = FormatEntriesTable(new[] {"Action", "Path", "Size", "Created", "Updated", "SrcHash", "DstHash"},
            entries.Select(x => new[]
            {
                x.Action,
                x.RelativePath,
                x.Size,
                x.CreatedAt,
                x.ModifiedAt,
                x.SrcHash,
                x.DstHash
            }));
        Log.Info($"Copy {sourceDirectory.FullName} to {destinationDirectory.FullName}\n" + tableReport);
        // The table is logged before any copying, so it shows the state before the copy rather
        // than after it.
        var copied = CopyFiles(entries, Log);

        var timestampSuffix = DateTimeOffset.Now.ToString("yyyyMMddHHmmss");
        // The report file receives the timestamp text, formatted like 20240131235959 (year to
        // second), as its content.
        WriteTextToFile(tableReportFile, timestampSuffix, Log);

        return copied;
    }

    private static IReadOnlyList<ReportEntry> BuildReportEntries(DirectoryInfo sourceDirectory, DirectoryInfo destinationDirectory, bool includeHashes)
    {
        var entries = new List<ReportEntry>();
        // The search covers all subdirectories, so relative paths may contain folder separators
        // that are recreated under the destination.
        var allFiles = sourceDirectory.GetFilesSafe("*", SearchOption.AllDirectories);
        for (var i = 0; i < allFiles.Length; i++)
        {
            var srcFile = allFiles[i];
            var relativePath = Path.GetRelativePath(sourceDirectory.FullName, srcFile.FullName);
            var dstFile = new FileInfo(Path.Combine(destinationDirectory.FullName, relativePath));
            var size = ByteSize.FromBytes(srcFile.Length).ToString();
            var srcHash = includeHashes ? CalculateMd5Hash(srcFile) : "#";
            // A missing destination is marked "-" whether or not hashes are on; otherwise it is
            // either its MD5 or "#".
            var dstHash = !dstFile.Exists ? "-" : includeHashes ? CalculateMd5Hash(dstFile) : "#";
            // Example with hashing on: a source whose destination is missing gives NEW. Equal
            // hashes and equal byte lengths give IDENT, and any other existing destination gives
            // DIFF.
            var action = !includeHashes ? "#" : !dstFile.Exists ? "NEW" : string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase) && srcFile.Length == dstFile.Length ? "IDENT" : "DIFF";

            entries.Add(new ReportEntry(srcFile,
                dstFile,
                relativePath,
                size,
                srcFile.CreationTime.ToString(CultureInfo.InvariantCulture),
                srcFile.LastWriteTime.ToString(CultureInfo.InvariantCulture),
                srcHash,
                dstHash,
                action));
        }

        return entries;
    }

    private static bool CopyFiles(IEnumerable<ReportEntry> entries, IFluentLog log)
    {
        var anythingBeingCopied = false;
        // Only DIFF and NEW entries are copied. IDENT and "#" entries are left untouched.
        foreach (var entry in entries
                     .Where(x => x.Action.StartsWith("DIFF", StringComparison.OrdinalIgnoreCase)
                                 || x.Action.StartsWith("NEW", StringComparison.OrdinalIgnoreCase)))
        {
            // Creates nested folders for paths such as sub/a.txt before the file is written into
            // them.
            entry.Destination.Directory.Create();
            if (log.IsDebugEnabled)
            {
                log.Debug($"Copying file {entry.RelativePath} from {entry.Source.FullName} to {entry.Destination.FullName}");
            }
            entry.Source.CopyToUsingStreams(entry.Destination.FullName, true, 81920);
            anythingBeingCopied = true;
        }

        return anythingBeingCopied;
    }

    private static string CalculateMd5Hash(FileInfo file)
    {
        try
        {
            using var md5 = MD5.Create();
            using var stream = file.OpenRead();
            var hash = md5.ComputeHash(stream);
            // Turns the 16 hash bytes into 32 uppercase hex characters by removing BitConverter's
            // dashes.
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }
        catch
        {
            // Any read or hash failure yields "-", the same marker used for a missing destination.
            return "-";
        }
    }

    /// <summary>
    /// Column width is the longest header or cell in that column. The first column is left-aligned
    /// and the rest are right-aligned, with two spaces between columns. Example: header "Action"
    /// (6) and cell "NEW" give "NEW" padded to 8 characters.
    /// </summary>
    private static string FormatEntriesTable(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> rows)
    {
        var headerList = headers.ToList();
        var rowsList = rows.Select(x => x.ToList()).ToList();
        var columnWidths = new int[headerList.Count];
        for (var columnIndex = 0; columnIndex < headerList.Count; columnIndex++)
        {
            columnWidths[columnIndex] = headerList[columnIndex]?.Length ?? 0;
        }

        foreach (var row in rowsList)
        {
            // Cells beyond the header count are ignored, so extra values in a row never widen or
            // add columns.
            for (var columnIndex = 0; columnIndex < headerList.Count && columnIndex < row.Count; columnIndex++)
            {
                columnWidths[columnIndex] = Math.Max(columnWidths[columnIndex], row[columnIndex]?.Length ?? 0);
            }
        }

        var builder = new System.Text.StringBuilder();
        for (var columnIndex = 0; columnIndex < headerList.Count; columnIndex++)
        {
            var headerValue = headerList[columnIndex] ?? string.Empty;
            builder.Append(headerValue.PadRight(columnWidths[columnIndex] + 2));
        }

        builder.AppendLine();

        for (var columnIndex = 0; columnIndex < headerList.Count; columnIndex++)
        {
            builder.Append(new string('-', columnWidths[columnIndex])).Append("  ");
        }

        builder.AppendLine();
         
        foreach (var row in rowsList)
        {
            for (var columnIndex = 0; columnIndex < headerList.Count; columnIndex++)
            {
                // A short row is padded with empty cells, so every line has the same number of
                // columns.
                var cellValue = columnIndex < row.Count ? row[columnIndex] ?? string.Empty : string.Empty;
                if (columnIndex == 0)
                {
                    builder.Append(cellValue.PadRight(columnWidths[columnIndex] + 2));
                }
                else
                {
                    builder.Append(cellValue.PadLeft(columnWidths[columnIndex])).Append("  ");
                }
            }

            builder.AppendLine();
        }

        return builder.ToString();
    }

    /// <summary>
    /// A failure to write is logged as a warning and not thrown, so ApplyTo still returns the copy
    /// result.
    /// </summary>
    private static void WriteTextToFile(FileInfo file, string content, IFluentLog log)
    {
        try
        {
            file.Directory.Create();
            File.WriteAllText(file.FullName, content);
            if (log.IsDebugEnabled)
            {
                log.Debug($"Content saved to {file.FullName}, content = {content}");
            }
        }
        catch (Exception e)
        {
            log.Warn($"Couldn't save report to the file {file.FullName}, the error is: " + e.Message);
        }
    }
}
