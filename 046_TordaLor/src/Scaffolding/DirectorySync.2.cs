/*
 * Mirrors every file under a source directory into a destination directory, using a marker file in
 * the destination to decide whether hashing is worth the cost. SyncDirectories checks for that
 * marker first: when it is absent, Compare marks every file for copying without reading any
 * contents, and when it is present, files are compared by MD5 hash and length. The resulting
 * entries feed both Difference, which renders them as a text table for the log, and CopyFiles,
 * which copies only the entries whose action starts with "Copy". Finally the current timestamp is
 * written to the marker, so the next run compares hashes instead of copying everything.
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

internal static class DirectorySync
{
    private static readonly IFluentLog Logging = typeof(DirectorySync).PrepareLogger();

    /// <summary>
    /// One row per source file; the string fields are preformatted for the table, while Source and
    /// Destination are what CopyFiles acts on.
    /// </summary>
    private record FileSyncEntry(
        FileInfo Source,
        FileInfo Destination,
        string RelativePath,
        string Size,
        string CreatedAt,
        string ModifiedAt,
        string SrcHash,
        string DstHash,
        string Action
    );

    /// <summary>
    /// Returns true when at least one file was copied. Only files found under src are visited, so
    /// files that exist solely in dst are never touched.
    /// </summary>
    public static bool SyncDirectories(DirectoryInfo src, DirectoryInfo dst)
    {
        if (src is null)
        {
            throw new ArgumentNullException(nameof(src));
        }

        if (dst is null)
        {
            throw new ArgumentNullException(nameof(dst));
        }

        // Ensures dst exists before the marker lookup and the copies; Create does nothing if the
        // directory is already there.
        dst.Create();

        var dstReport = new FileInfo(Path.Combine(dst.FullName, "DirectoryHashComparer.txt"));
        // The marker's presence is the only switch between a full copy and a hash comparison; its
        // contents are never read.
        var updated = dstReport.Exists;

        var compareResult = Compare(src, dst, updated);
        var difference = Difference(
            new[]
            {
                nameof(FileSyncEntry.Action),
                nameof(FileSyncEntry.RelativePath),
                nameof(FileSyncEntry.Size),
                nameof(FileSyncEntry.CreatedAt),
                nameof(FileSyncEntry.ModifiedAt),
                nameof(FileSyncEntry.SrcHash),
                nameof(FileSyncEntry.DstHash)
            },
            compareResult.Select((v) => new[] { v.Action, v.RelativePath, v.Size, v.CreatedAt, v.ModifiedAt, v.SrcHash, v.DstHash }));

        Logging.Info($"Comparison from {src.FullName} to {dst.FullName}:\n" + difference);

        var hasChanges = CopyFiles(compareResult, Logging);
        // Round-trip ("O") format keeps the local offset; this timestamp, not the comparison
        // table, is what the marker receives.
        var now = DateTimeOffset.Now.ToString("O");

        SaveResult(dstReport, now, Logging);

        return hasChanges;

        static IReadOnlyList<FileSyncEntry> Compare(DirectoryInfo src, DirectoryInfo dst, bool updated)
        {
            var result = new List<FileSyncEntry>();
            var files = src.GetFilesSafe("*", SearchOption.AllDirectories);
            for (var i = 0; i < files.Length; i++)
            {
                var srcFile = files[i];
                var relativePath = Path.GetRelativePath(src.FullName, srcFile.FullName);
                var size = ByteSizeLib.ByteSize.FromBytes(srcFile.Length).ToString();
                var dstFile = new FileInfo(Path.Combine(dst.FullName, relativePath));

                // Without a marker, neither side is hashed, so a first run avoids reading every
                // file twice.
                var srcHash = updated ? ComputeMD5(srcFile) : "N/A";
                var dstHash = !dstFile.Exists ? "Missing" : updated ? ComputeMD5(dstFile) : "N/A";

                // Example: with the marker present, a destination file of equal length but a
                // different hash gets "Copy: changed", while equal hashes and lengths give "Skip:
                // matched". The hash comparison ignores case.
                var action = !updated
                    ? "Copy: no previous sync"
                    : !dstFile.Exists
                        ? "Copy: missing"
                        : !string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase) || srcFile.Length != dstFile.Length
                            ? "Copy: changed"
                            : "Skip: matched";
                result.Add(new(
                        Source: srcFile,
                        Destination: dstFile,
                        RelativePath: relativePath,
                        Size: size,
                        CreatedAt: srcFile.CreationTime.ToString(CultureInfo.InvariantCulture),
                        ModifiedAt: srcFile.LastWriteTime.ToString(CultureInfo.InvariantCulture),
                        SrcHash: srcHash,
                        DstHash: dstHash,
                        Action: action));
            }

            return result;
        }

        static bool CopyFiles(IEnumerable<FileSyncEntry> items, IFluentLog logging)
        {
            var hasChanges = false;
            // The prefix test selects all three "Copy: …" actions and leaves out "Skip: matched".
            foreach (var compareResult in items.Where(x => x.Action.StartsWith("Copy", StringComparison.OrdinalIgnoreCase)))
            {
                // Relative paths can be nested, so the parent folders may not exist yet in dst.
                compareResult.Destination.Directory.Create();

                if (logging.IsDebugEnabled)
                {
                    logging.Debug($"File {compareResult.RelativePath} doesn't match: {compareResult.Source.FullName} != {compareResult.Destination.FullName}");
                }

                compareResult.Source.CopyToUsingStreams(compareResult.Destination.FullName, true, 1024 * 80);
                hasChanges = true;
            }

            return hasChanges;
        }

        static string ComputeMD5(FileInfo file)
        {
            try
            {
                using var md5Hash = MD5.Create();
                using var stream = file.OpenRead();
                var hash = md5Hash.ComputeHash(stream);
                // A 16-byte digest becomes 32 uppercase hex characters once the dashes are
                // removed.
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
            catch
            {
                // Any failure, such as a locked file, yields "-" instead of throwing, so the
                // comparison goes on for the remaining files.
                return "-";
            }
        }

        static string Difference(IEnumerable<string> header, IEnumerable<IEnumerable<string>> rows)
        {
            var columns = header.ToList();
            var rowCells = rows.Select(x => x.ToList()).ToList();
            var columnsLength = new int[columns.Count];
            for (var col = 0; col < columns.Count; col++)
            {
                // Widths start at the header lengths; a null header counts as zero.
                columnsLength[col] = columns[col]?.Length ?? 0;
            }

            foreach (var row in rowCells)
            {
                // Both bounds are checked, so a row shorter or longer than the header cannot index
                // past either list.
                for (var col = 0; col < columns.Count && col < row.Count; col++)
                {
                    columnsLength[col] = Math.Max(columnsLength[col], row[col]?.Length ?? 0);
                }
            }

            var builder = new StringBuilder();

            for (var col = 0; col < columns.Count; col++)
            {
                var columnCell = columns[col] ?? string.Empty;
                builder.Append(columnCell.PadRight(columnsLength[col] + 2));
            }

            builder.AppendLine();
            for (var col = 0; col < columns.Count; col++)
            {
                builder.Append(new string('-', columnsLength[col])).Append(" ");
            }

            builder.AppendLine();

            foreach (var row in rowCells)
            {
                for (var col = 0; col < columns.Count; col++)
                {
                    // Missing or null cells print as blanks, which keeps the later columns
                    // aligned.
                    var cell = col >= row.Count ? string.Empty : row[col] ?? string.Empty;
                    if (col == 0)
                    {
                        builder.Append(cell.PadRight(columnsLength[col] + 2));
                    }
                    else
                    {
                        // Columns after the first are right-aligned: with width 6, "1.5 KB" prints
                        // as is and "12 B" gets two leading spaces.
                        builder.Append(cell.PadLeft(columnsLength[col])).Append(" ");
                    }
                }

                builder.AppendLine();
            }

            return builder.ToString();
        }

        static void SaveResult(FileInfo destinationFile, string builder, IFluentLog logging)
        {
            try
            {
                destinationFile.Directory.Create();
                File.WriteAllText(destinationFile.FullName, builder);

                if (logging.IsDebugEnabled)
                {
                    logging.Debug($"Comparison result saved to {destinationFile.FullName}\n{builder}");
                }

            }
            catch (Exception e)
            {
                // A failed write only logs a warning; without the marker, the next run will copy
                // every file again.
                logging.Warn($"Failed to save comparison results, path: {destinationFile.FullName}, error: {e.Message}");
            }
        }
    }
}
