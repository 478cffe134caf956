/*
 * Extracts a zip archive into a directory, either by writing straight into it or by staging into a
 * hidden sibling folder and swapping that folder in. Both public methods first validate their
 * arguments, then read every entry and reject rooted or ".." names before anything is written.
 * They share one entry writer and one log report built from per-entry records. The atomic method
 * moves an existing destination aside, renames the staged folder into its place and deletes the
 * old copy; on failure it restores the old copy and deletes the staged folder. The report is a
 * padded text table whose column widths come from the header and the rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding
{
    internal static class ArchiveExtractor
    {
        private static readonly IFluentLog Logger = typeof(ArchiveExtractor).PrepareLogger();
        /// <summary>
        /// Compared case-insensitively with a file system entry's whole name, not its ending, to
        /// leave entries out of the change-set report.
        /// </summary>
        private const string TemporaryBackupSuffix = ".mirrored-archive";

        /// <summary>
        /// Writes over the destination in place, so files already there but absent from the archive
        /// stay, and a failure partway leaves a partly extracted folder. Entry names are still
        /// checked before the first write. The report is built after extraction, so states describe
        /// what is on disk afterwards.
        /// </summary>
        public static void ExtractArchive(this FileInfo file, DirectoryInfo destinationDirectoryName)
        {
            EnsureValidArguments(file, destinationDirectoryName);
            destinationDirectoryName.Create();
            using var zipArchive = ZipFile.OpenRead(file.FullName);
            var entries = EnumerateEntries(zipArchive);
            ExtractEntriesUnsafe(destinationDirectoryName, entries);
            Logger.Info(FormatExtractionMessage("Archive extracted", file, destinationDirectoryName, EnumerateExtractedEntries(destinationDirectoryName, entries)));
        }

        /// <summary>
        /// Returns true on success; every failure reaches the caller as an exception rather than
        /// false. The parent is created first because both the staging and backup folders are
        /// siblings under it.
        /// </summary>
        public static bool ExtractArchiveAtomically(this FileInfo file, DirectoryInfo destinationDirectoryName)
        {
            EnsureValidArguments(file, destinationDirectoryName);
            var hasExistingDirectoryChanges = false;
            var parentDirectory = destinationDirectoryName.Parent;
            parentDirectory?.Create();
            var priveteDestinationDirectory = destinationDirectoryName.GetUnsafeDestinationDirectory("patch");
            try
            {
                using (var zipArchive = ZipFile.OpenRead(file.FullName))
                {
                    var entries = EnumerateEntries(zipArchive);
                    // Logged before any write, so the change set compares archive entries against
                    // the destination as it is now and also lists its current contents.
                    Logger.Info(FormatExtractionMessage("Extracting archive atomically", file, destinationDirectoryName, EnumerateArchiveChangeSet(destinationDirectoryName, entries)));
                    priveteDestinationDirectory.Create();
                    ExtractEntriesUnsafe(priveteDestinationDirectory, entries);
                    // The report file is written inside the staged folder, so it ends up in the
                    // destination with the extracted contents.
                    PreserveExtractionReport(priveteDestinationDirectory, file);
                }

                // The old destination is moved aside only after every entry has been written to the
                // temporary folder. A bad archive therefore leaves the current contents untouched.
                DirectoryInfo? backupDirectory = null;
                if (destinationDirectoryName.Exists)
                {
                    backupDirectory = destinationDirectoryName.GetUnsafeDestinationDirectory("backup");
                    Directory.Move(destinationDirectoryName.FullName, backupDirectory.FullName);
                }

                // The temporary folder is a sibling under the same parent, so this rename stays on
                // one volume. Between the move aside above and this move, the destination does not
                // exist.
                try
                {
                    priveteDestinationDirectory.MoveTo(destinationDirectoryName.FullName);
                }
                catch
                {
                    if (backupDirectory != null)
                    {
                        Directory.Move(backupDirectory.FullName, destinationDirectoryName.FullName);
                    }

                    throw;
                }

                // DirectoryInfo.MoveTo updates the staging instance to point at the new location.
                // Without this flag, the cleanup in finally would delete the freshly installed
                // destination.
                hasExistingDirectoryChanges = true;
                // Refresh reloads the cached state after the move, so SafeCleanupDirectory checks
                // whether the backup folder exists now.
                backupDirectory?.Refresh();
                SafeCleanupDirectory(backupDirectory);
                return true;
            }
            catch
            {
                throw;
            }
            finally
            {
                // The flag is set only after the move succeeds, so any exception before that
                // point, including one from moving the old destination aside, removes the temporary
                // folder and leaves no hidden sibling behind.
                if (!hasExistingDirectoryChanges)
                {
                    // Since this method does unsafe directory operations, we need to clean up
                    // the directory after the failed operation
                    SafeCleanupDirectory(priveteDestinationDirectory);
                }
            }
        }

        /// <summary>
        /// Copies the entries into a list so they can be enumerated again for the report and the
        /// extraction. Validating every name here means one bad entry aborts before any file is
        /// written.
        /// </summary>
        private static IReadOnlyList<ZipArchiveEntry> EnumerateEntries(ZipArchive file)
        {
            var entries = new List<ZipArchiveEntry>();
            foreach (var entry in file.Entries)
            {
                EnsureValidEntryName(entry.FullName);
                entries.Add(entry);
            }

            return entries;
        }

        /// <summary>
        /// Each file entry's action depends on what exists at its full path when this runs. For
        /// example, entry "bin/app.dll" with nothing at that path gives state "missing" and action
        /// "create". An existing file gives state "file" and action "overwrite". A name ending in a
        /// separator gives action "directory".
        /// </summary>
        private static IReadOnlyList<ExtractionRecord> EnumerateExtractedEntries(
            DirectoryInfo destination,
            IReadOnlyList<ZipArchiveEntry> entries)
        {
            var extractedEntries = new List<ExtractionRecord>();
            foreach (var entry in entries)
            {
                var destinationPath = Path.GetFullPath(Path.Combine(destination.FullName, entry.FullName));

                var destinationState = File.Exists(destinationPath)
                    ? "file"
                    : Directory.Exists(destinationPath)
                        ? "directory"
                        : "missing";

                extractedEntries.Add(
                    new ExtractionRecord(
                        Action: entry.FullName.EndsWith(Path.DirectorySeparatorChar)
                            || entry.FullName.EndsWith(Path.AltDirectorySeparatorChar)
                            ? "directory"
                            : destinationState == "missing"
                                ? "create"
                                : "overwrite",
                        EntryPath: entry.FullName,
                        DestinationPath: destinationPath,
                        DestinationState: destinationState,
                        Size: FormatEntrySize(entry)));
            }

            return extractedEntries;
        }

        private static IReadOnlyList<ExtractionRecord> EnumerateArchiveChangeSet(
            DirectoryInfo destination,
            IReadOnlyList<ZipArchiveEntry> entries)
        {
            var changeSet = EnumerateExtractedEntries(destination, entries).ToList();
            // A destination that does not exist yet contributes no "existing" rows.
            var existingEntries = destination.Exists
                ? destination.GetFileSystemInfos("*", SearchOption.AllDirectories)
                : Array.Empty<FileSystemInfo>();

            for (var index = 0; index < existingEntries.Length; index++)
            {
                var fileSystemInfo = existingEntries[index];
                if (IsTemporaryBackupEntry(fileSystemInfo))
                {
                    continue;
                }

                var relativePath = Path.GetRelativePath(destination.FullName, fileSystemInfo.FullName);

                changeSet.Add(new ExtractionRecord(
                    "existing",
                    relativePath,
                    fileSystemInfo.FullName,
                    fileSystemInfo is FileInfo stateFileInfo
                        ? $"file ({ByteSize.FromBytes(stateFileInfo.Length)})"
                        : "directory",
                    fileSystemInfo is FileInfo fileInfo
                        ? ByteSize.FromBytes(fileInfo.Length).ToString()
                        : "directory"));
            }

            return changeSet;
        }

        private static string FormatExtractionMessage(
            string message,
            FileInfo file,
            DirectoryInfo destination,
            IReadOnlyList<ExtractionRecord> records)
        {
            // A header line naming the source and the target comes first, followed by the table.
            var header = $"[{message}] source: {file.FullName}, target: {destination.FullName}{Environment.NewLine}";
            var columns = new[] { "action", "entry path", "destination path", "destination state", "size" };
            return string.Concat(header, JoinColumns(columns, records.Select(static x => new[] { x.Action, x.EntryPath, x.DestinationPath, x.DestinationState, x.Size })));
        }

        /// <summary>
        /// Pads each cell to its column width plus two spaces. A row shorter than the header gets
        /// empty cells, and values beyond the known columns are dropped.
        /// </summary>
        private static void AppendColumns(System.Text.StringBuilder report, IReadOnlyList<string> values, IReadOnlyList<int> columnWidths)
        {
            for (var index = 0; index < columnWidths.Count; index++)
            {
                var value = index < values.Count ? values[index] : string.Empty;
                report.Append(value.PadRight(columnWidths[index] + 2));
            }

            report.AppendLine();
        }

        /// <summary>
        /// Draws dashes matching each column width, separated by the same two-space gap used
        /// between cells, so the rule lines up under the header.
        /// </summary>
        private static void AppendColumnLine(System.Text.StringBuilder report, IReadOnlyList<int> columnWidths)
        {
            for (var index = 0; index < columnWidths.Count; index++)
            {
                report.Append(new string('-', columnWidths[index])).Append("  ");
            }

            report.AppendLine();
        }

        private static void ExtractEntriesUnsafe(DirectoryInfo destination, IReadOnlyList<ZipArchiveEntry> entries)
        {
            foreach (var entry in entries)
            {
                // GetFullPath resolves the combined path, so "a/./b.txt" lands at
                // destination/a/b.txt.
                var extractedDestination = Path.GetFullPath(Path.Combine(destination.FullName, entry.FullName));
                if (IsDirectoryEntry(entry.FullName))
                {
                    Directory.CreateDirectory(extractedDestination);
                    continue;
                }

                var destinationDirectory = Path.GetDirectoryName(extractedDestination);
                // Creates parent folders for file entries whose directory entries are absent from
                // the archive. The destination itself is the fallback when the path has no
                // directory part.
                Directory.CreateDirectory(destinationDirectory ?? destination.FullName);

                using (var source = entry.Open())
                using (var output = new FileStream(extractedDestination, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    source.CopyTo(output);
                }
            }
        }

        private static bool IsDirectoryEntry(string entryName)
        {
            // On Windows the two separators are backslash and slash. On Unix both are slash, so
            // either check matches a zip-style trailing "/".
            return entryName.EndsWith(Path.DirectorySeparatorChar) ||
                entryName.EndsWith(Path.AltDirectorySeparatorChar);
        }

        private static string FormatEntrySize(ZipArchiveEntry entry)
        {
            if (IsDirectoryEntry(entry.FullName))
            {
                return "directory";
            }

            return entry.Length > 0
                ? ByteSize.FromBytes(entry.Length).ToString()
                : "directory";
        }

        /// <summary>
        /// For a destination named "app", this yields ".app.&lt;32 hex digits&gt;.patch" beside it.
        /// The leading dot hides the folder on Unix-like systems, and the GUID makes a clash with
        /// an existing folder unlikely. A destination without a parent, such as a drive root,
        /// throws.
        /// </summary>
        private static DirectoryInfo GetUnsafeDestinationDirectory(this DirectoryInfo destinationDirectoryName, string prefix)
        {
            var parentDirectory = destinationDirectoryName.Parent ?? throw new InvalidOperationException($"Destination Directory {destinationDirectoryName.FullName} must not have an null Parent");
            var privateDestination = new DirectoryInfo(Path.Combine(parentDirectory.FullName, $".{destinationDirectoryName.Name}.{Guid.NewGuid():N}.{prefix}"));
            if (privateDestination.Exists)
            {
                privateDestination.Delete(recursive: true);
            }

            return privateDestination;
        }

        /// <summary>
        /// Null checks come before the Exists check, so a null file raises ArgumentNullException
        /// rather than NullReferenceException.
        /// </summary>
        private static void EnsureValidArguments(FileInfo file, DirectoryInfo destinationDirectory)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            if (destinationDirectory == null)
            {
                throw new ArgumentNullException(nameof(destinationDirectory));
            }

            if (!file.Exists)
            {
                throw new FileNotFoundException("File does not exist", file.FullName);
            }

            if (string.IsNullOrWhiteSpace(destinationDirectory.FullName))
            {
                throw new ArgumentException("Destination directory cannot be null or empty", nameof(destinationDirectory));
            }
        }

        private static void EnsureValidEntryName(string entryName)
        {
            // Blank names are let through unchecked.
            if (string.IsNullOrWhiteSpace(entryName))
            {
                return;
            }

            if (Path.IsPathRooted(entryName))
            {
                throw new InvalidDataException($"Zip archive contains an absolute path entry: {entryName}");
            }

            // Both separator styles are normalized, so "a\\..\\b" and "a/../b" are both rejected.
            // Empty segments from doubled separators are dropped. Only a segment exactly equal to
            // ".." counts, so a name like "..data" passes.
            var segments = entryName
                .Replace('/', Path.DirectorySeparatorChar)
                .Replace('\\', Path.DirectorySeparatorChar)
                .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);

            for (var index = 0; index < segments.Length; index++)
            {
                if (!segments[index].Equals("..", StringComparison.Ordinal))
                {
                    continue;
                }

                throw new InvalidDataException($"Zip archive contains a path traversal entry: {entryName}");
            }
        }

        private static bool IsTemporaryBackupEntry(FileSystemInfo entry)
        {
            return string.Equals(
                entry.Name,
                TemporaryBackupSuffix,
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The file holds only a line break. The debug message is built lazily and only when debug
        /// logging is on.
        /// </summary>
        private static void PreserveExtractionReport(DirectoryInfo destination, FileInfo source)
        {
            var reportPath = Path.Combine(destination.FullName, ".archive-extraction.log");
            File.WriteAllText(reportPath, Environment.NewLine);
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug(() => $"Archive {source.FullName} extraction path : {reportPath}");
            }
        }

        /// <summary>
        /// All exceptions are swallowed so that cleanup inside a finally or after a successful swap
        /// can never replace the real outcome. A null or already missing directory is a no-op.
        /// </summary>
        private static void SafeCleanupDirectory(DirectoryInfo directory)
        {
            try
            {
                if (directory == null)
                {
                    return;
                }

                if (directory.Exists)
                {
                    directory.Delete(recursive: true);
                }
            }
            catch
            {
                // ignored
            }
        }

        private static string JoinColumns(
            IEnumerable<string> values,
            IEnumerable<IEnumerable<string>> additionalRows)
        {
            // The header fixes the column count. For example, header "action" (6) with a row value
            // "overwrite" (9) gives width 9, and each cell in that column is padded to 11
            // characters.
            var rowsCopy = values.ToList();
            // Rows are materialized once because they are read twice: first to size the columns,
            // then to write them.
            var rows = additionalRows.Select(x => x.ToList()).ToList();

            var columnWidths = new int[rowsCopy.Count];

            for (var i = 0; i < rowsCopy.Count; i++)
            {
                columnWidths[i] = rowsCopy[i].Length;
            }

            foreach (var row in rows)
            {
                for (var i = 0; i < row.Count && i < columnWidths.Length; i++)
                {
                    columnWidths[i] = Math.Max(columnWidths[i], row[i].Length);
                }
            }

            var result = new System.Text.StringBuilder();
            AppendColumns(result, rowsCopy, columnWidths);
            AppendColumnLine(result, columnWidths);
            foreach (var row in rows)
            {
                AppendColumns(result, row, columnWidths);
            }

            return result.ToString();
        }

        /// <summary>
        /// One row of the report table. All fields are already-formatted strings in the column
        /// order used by FormatExtractionMessage.
        /// </summary>
        private sealed record ExtractionRecord(
            string Action,
            string EntryPath,
            string DestinationPath,
            string DestinationState,
            string Size);
    }
}
