/*
 * Mirrors every file under a source directory into a destination directory, copying only new or
 * changed files once an index file exists in the destination. SynchronizeDirectories has
 * BuildEntries decide one action per source file, logs those entries as a text table via
 * FormatTable, and passes the same list to CopyChangedFiles. It then writes the index file, which
 * switches later runs from copy-everything to hash comparison. Files that exist only in the
 * destination are never touched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TordaLor.Scaffolding
{
    static partial class DirectorySynchronizer
    {
        /* ═══ PUBLIC ═══ */
        public static bool SynchronizeDirectories(DirectoryInfo source, DirectoryInfo destination)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (destination == null) throw new ArgumentNullException(nameof(destination));

            // The destination is created first so that the index path below and the later copies
            // have an existing root, even on a first run.
            destination.Create();

            var indexFilePath = Path.Combine(destination.FullName, IndexFileName);
            var indexFile = new FileInfo(indexFilePath);
            var indexExists = indexFile.Exists;

            // The index file's existence is passed as compareHashes. On a first run there is no
            // index, so every file is marked COPY without being hashed.
            var entries = BuildEntries(source, destination, indexExists);

            var table = FormatTable(
                new[] { "Action", "RelativePath", "Size", "Created", "Modified", "Src", "Dst" },
                entries.Select(entry => new[]
                {
                    entry.Action,                              // 0
                    entry.RelativePath,                        // 1
                    entry.Size,                                // 2
                    entry.CreatedAt,                           // 3
                    entry.ModifiedAt,                          // 4
                    entry.SrcHash,                             // 5
                    entry.DstHash                              // 6
                }));

            Log.Info($"Comparing directories:\nSource: {source.FullName}\nDestination: {destination.FullName}\n{table}");

            // Copying uses the same entries that were logged, so the table shows exactly the
            // actions that are taken.
            var anyCopied = CopyChangedFiles(entries, Log);

            var timestamp = DateTimeOffset.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            // The index content is just the local run time. It is written even when nothing was
            // copied, so the next run hashes files instead of copying them all.
            WriteIndex(indexFile, timestamp, Log);

            return anyCopied;
        }

        /// <summary>アクションを1回だけ決定して返す“Single Source”</summary>
        static IReadOnlyList<FileCopyEntry> BuildEntries(
            DirectoryInfo source,
            DirectoryInfo destination,
            bool compareHashes)
        {
            var entries = new List<FileCopyEntry>();

            // Recursive enumeration. Each result keeps its subfolder under destination, so a
            // source file sub/x.txt maps to destination/sub/x.txt.
            var files = source.GetFilesSafe("*.*", SearchOption.AllDirectories);

            for (var i = 0; i < files.Length; i++)
            {
                var sourceFile = files[i];
                var relativePath = Path.GetRelativePath(source.FullName, sourceFile.FullName);
                var destinationFile = new FileInfo(Path.Combine(destination.FullName, relativePath));

                var size = ByteSizeLib.ByteSize
                    .FromBytes(sourceFile.Length)
                    .ToString();                     // 人間が読みやすい

                var srcHash = compareHashes
                    ? ComputeHash(sourceFile)
                    : "N/A";

                // A missing destination file never gets a hash, in either mode.
                var dstHash = !destinationFile.Exists
                    ? "N/A"
                    : (compareHashes ? ComputeHash(destinationFile) : "N/A");

                // Decision order: no index gives COPY, a missing target gives NEW, and otherwise
                // the MD5 and the byte length must both match for SKIP. Any mismatch gives
                // OVERWRITE. If both hashes fall back to "-" and the lengths are equal, the result
                // is also SKIP.
                var action = !compareHashes
                    ? "COPY"
                    : !destinationFile.Exists
                        ? "NEW"
                        : (string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase)
                           && sourceFile.Length == destinationFile.Length
                            ? "SKIP"
                            : "OVERWRITE");

                entries.Add(new FileCopyEntry(
                    Source: sourceFile,
                    Destination: destinationFile,
                    RelativePath: relativePath,
                    Size: size,
                    CreatedAt: sourceFile.CreationTime.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    ModifiedAt: sourceFile.LastWriteTime.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    SrcHash: srcHash,
                    DstHash: dstHash,
                    Action: action));
            }

            return entries;
        }

        static bool CopyChangedFiles(
            IEnumerable<FileCopyEntry> entries,
            Logging.IFluentLog log)
        {
            var anyCopied = false;

            // Every entry except SKIP is copied here. SKIP rows pass through without a copy, so
            // this returns false unless at least one COPY, NEW or OVERWRITE row exists.
            foreach (var entry in entries.Where(x => !x.Action.Equals("SKIP", StringComparison.OrdinalIgnoreCase)))
            {
                // The target's parent folders may not exist yet for nested relative paths, so they
                // are created before each copy.
                entry.Destination.Directory.Create();

                if (log.IsDebugEnabled)
                    log.Debug($"{entry.RelativePath} 変更有 {entry.Source.FullName} => {entry.Destination.FullName}");

                entry.Source.CopyToUsingStreams(entry.Destination.FullName);
                anyCopied = true;
            }
            return anyCopied;
        }

        /* ═══ HELPERS ═══ */
        static string ComputeHash(FileInfo file)
        {
            try
            {
                using var md5 = MD5.Create();
                using var stream = file.OpenRead();
                // The hash is uppercase hex with the dashes removed. The case-insensitive
                // comparison in BuildEntries still matches lowercase values.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
            catch
            {
                // A file that can't be opened or read yields "-" rather than an exception, so one
                // locked file does not abort the whole run.
                return "-";
            }
        }

        static string FormatTable(
            IEnumerable<string> headers,
            IEnumerable<IEnumerable<string>> rows)
        {
            // 列幅の決定
            var headerList = headers.ToList();
            var rowList = rows.Select(row => row.ToList()).ToList();

            var widths = new int[headerList.Count];
            // Each width starts at its header length and grows to the longest cell in that column.
            // For example, "Size" (4) with a cell "1.5 KB" (6) gives a width of 6.
            for (int i = 0; i < headerList.Count; i++) widths[i] = headerList[i]?.Length ?? 0;

            foreach (var row in rowList)
            {
                // Cells beyond the header count are ignored, and short rows simply add nothing to
                // the later columns.
                for (var i = 0; i < headerList.Count && i < row.Count; i++)
                    widths[i] = Math.Max(widths[i], row[i]?.Length ?? 0);
            }

            var builder = new StringBuilder();

            // ヘッダ
            for (var i = 0; i < headerList.Count; i++)
                builder.Append((headerList[i] ?? string.Empty)
                    .PadRight(widths[i] + 2));
            builder.AppendLine();

            // 罫線
            for (var i = 0; i < headerList.Count; i++)
                builder.Append(new string('-', widths[i])).Append("  ");
            builder.AppendLine();

            // データ
            foreach (var row in rowList)
            {
                for (var i = 0; i < headerList.Count; i++)
                {
                    // Missing or null cells print as empty strings, so every row keeps the same
                    // column positions.
                    var cell = i < row.Count
                        ? row[i] ?? string.Empty
                        : string.Empty;
                    // The first column is left-aligned with two spaces of gap. The other columns
                    // are right-aligned and followed by two spaces, so each column is width plus 2
                    // characters, matching the header and the dash line.
                    if (i == 0) builder.Append(cell.PadRight(widths[i] + 2));
                    else builder.Append(cell.PadLeft(widths[i]))
                               .Append("  ");
                }
                builder.AppendLine();
            }

            return builder.ToString();
        }

        static void WriteIndex(FileInfo indexFile, string content, Logging.IFluentLog log)
        {
            try
            {
                indexFile.Directory.Create();          // 親ディレクトリを確保
                // Overwrites any previous index with only the new timestamp.
                File.WriteAllText(indexFile.FullName, content);
                if (log.IsDebugEnabled)
                    log.Debug($"Asset index written → {indexFile.FullName}\n{content}");
            }
            catch (Exception e)
            {
                // Failures are only logged, so the return value of SynchronizeDirectories still
                // reports whether anything was copied.
                log.Warn("Failed to write asset index to file - " + indexFile.FullName + "; error: " + e.Message);
            }
        }

        /// <summary>
        /// Shared logger for the whole class, used by SynchronizeDirectories and passed to the copy
        /// and index helpers.
        /// </summary>
        static readonly Logging.IFluentLog Log = typeof(DirectorySynchronizer).PrepareLogger();

        /// <summary>
        /// One row per source file, fixed once in BuildEntries. Display strings for size, times and
        /// hashes are stored with the FileInfo pair, so the table and the copy step read the same
        /// data.
        /// </summary>
        private record FileCopyEntry(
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
}
