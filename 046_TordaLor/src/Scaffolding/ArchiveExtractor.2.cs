/*
 * Unpacks a zip archive into a directory, either in place (Extract) or by replacing the directory
 * with the archive's contents (Restore). Both methods check the arguments and read every entry,
 * rejecting rooted or parent-relative paths before any entry is written. They then log a table
 * plan of what will happen to each path and copy the entries out. Restore extracts into a hidden
 * sibling directory, adds a marker file, deletes the old destination and moves the new tree into
 * its place. If anything throws before the move, the sibling directory is removed.
 */
using TordaLor.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ByteSizeLib;

namespace TordaLor.Scaffolding;

internal static class ArchiveExtractor
{
    private static readonly IFluentLog Log = typeof(ArchiveExtractor).PrepareLogger();

    /// <summary>
    /// Restore writes this file into the restored tree. BuildRestorePlan skips any existing item
    /// with this name, compared case-insensitively.
    /// </summary>
    private const string MarkerFileName = ".mirrored-archive";

    /// <summary>
    /// Overwrites files with the same path and keeps any other existing content. The directory is
    /// created before the entries are checked, so it exists even when ReadEntries throws.
    /// </summary>
    public static void Extract(FileInfo sourceFile, DirectoryInfo destinationDir)
    {
        EnsureArguments(sourceFile, destinationDir);
        destinationDir.Create();
        using var archive = ZipFile.OpenRead(sourceFile.FullName);
        // Every entry path is checked here before the first write, so one bad entry aborts the
        // call with nothing extracted.
        var entries = ReadEntries(archive);
        Log.Info(FormatPlan("Plan to extract", sourceFile, destinationDir, BuildArchivePlan(destinationDir, entries)));
        ExtractEntries(destinationDir, entries);
    }

    /// <summary>
    /// Returns true on success; any failure surfaces as an exception. Because extraction goes into
    /// a temp sibling, a failure while unpacking leaves the old destination untouched.
    /// </summary>
    public static bool Restore(FileInfo sourceFile, DirectoryInfo destinationDir)
    {
        bool result;
        EnsureArguments(sourceFile, destinationDir);
        // The temp directory is a sibling of the destination, so the parent must exist for it and
        // for the final MoveTo.
        destinationDir.Parent?.Create();
        var tempDir = PrepareTempDirectory(destinationDir, "restore");
        var completed = false;
        try
        {
            using (var archive = ZipFile.OpenRead(sourceFile.FullName))
            {
                var entries = ReadEntries(archive);
                Log.Info(FormatPlan("Plan to restore", sourceFile, destinationDir, BuildRestorePlan(destinationDir, entries)));
                tempDir.Create();
                ExtractEntries(tempDir, entries);
                WriteMarker(tempDir, sourceFile);
            }
            // MoveTo fails when the target exists, so the old tree is deleted first. If MoveTo
            // then throws, the old destination is already gone and the finally block removes the
            // temp copy.
            if (destinationDir.Exists)
            {
                destinationDir.Delete(true);
            }
            tempDir.MoveTo(destinationDir.FullName);
            completed = true;
            result = true;
        }
        catch
        {
            throw;
        }
        finally
        {
            // completed is set only after the move. This matters because DirectoryInfo.MoveTo
            // repoints tempDir at the destination path, so deleting it after success would delete
            // the restored tree.
            if (!completed)
            {
                TryDelete(tempDir);
            }
        }
        return result;
    }

    /// <summary>
    /// Copies the entries into a list and validates each path. It throws InvalidDataException on
    /// the first unsafe one.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> ReadEntries(ZipArchive archive)
    {
        var result = new List<ZipArchiveEntry>();
        foreach (var entry in archive.Entries)
        {
            EnsureSafeEntryPath(entry.FullName);
            result.Add(entry);
        }
        return result;
    }

    /// <summary>
    /// Builds one row per entry. A name ending in a separator gets MKDIR; otherwise the row gets
    /// CREATE when nothing exists at the target, or OVERWRITE when a file or directory does. For
    /// example, "docs/a.txt" over an existing file gives OVERWRITE with state FILE.
    /// </summary>
    private static IReadOnlyList<ExtractionRow> BuildArchivePlan(DirectoryInfo destinationDir, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var result = new List<ExtractionRow>();
        foreach (var entry in entries)
        {
            // GetFullPath normalizes mixed separators, so these existence checks look at the same
            // path ExtractEntries writes.
            var destinationPath = Path.GetFullPath(Path.Combine(destinationDir.FullName, entry.FullName));
            var state = File.Exists(destinationPath)
                ? "FILE"
                : Directory.Exists(destinationPath)
                    ? "DIRECTORY"
                    : "MISSING";
            result.Add(new ExtractionRow(
                entry.FullName.EndsWith("/", StringComparison.Ordinal) || entry.FullName.EndsWith("\\", StringComparison.Ordinal)
                    ? "MKDIR"
                    : (state == "MISSING" ? "CREATE" : "OVERWRITE"),
                entry.FullName,
                destinationPath,
                state,
                FormatEntrySize(entry)));
        }
        return result;
    }

    /// <summary>
    /// Starts from the archive plan and appends a row for every existing file and directory under
    /// the destination, skipping marker files. File rows carry their size.
    /// </summary>
    private static IReadOnlyList<ExtractionRow> BuildRestorePlan(DirectoryInfo destinationDir, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var result = BuildArchivePlan(destinationDir, entries).ToList();
        // A missing destination adds no rows. AllDirectories walks the whole tree.
        var existing = destinationDir.Exists
            ? destinationDir.GetFileSystemInfos("*", SearchOption.AllDirectories)
            : Array.Empty<FileSystemInfo>();
        foreach (var fileSystemInfo in existing)
        {
            if (!IsMarker(fileSystemInfo))
            {
                string relativePath = Path.GetRelativePath(destinationDir.FullName, fileSystemInfo.FullName);
                var row = new ExtractionRow("not-in-archive", relativePath, fileSystemInfo.FullName, fileSystemInfo is FileInfo fileInfo ? $"FILE ({ByteSize.FromBytes(fileInfo.Length)})" : "DIR", fileSystemInfo is FileInfo fileInfo2 ? ByteSize.FromBytes(fileInfo2.Length).ToString() : "-");
                result.Add(row);
            }
        }
        return result;
    }

    /// <summary>
    /// A leading newline puts the header on its own line in the log, and the table follows after
    /// the source and destination paths.
    /// </summary>
    private static string FormatPlan(string header, FileInfo source, DirectoryInfo destination, IReadOnlyList<ExtractionRow> rows)
    {
        var builder = new StringBuilder();
        builder.Append('\n').Append(header);
        builder.Append(" FROM: ").Append(source.FullName);
        builder.Append(" TO: ").Append(destination.FullName).Append(Environment.NewLine);
        // The header order must match the array order built for each row below.
        var columns = new ColumnList<string>(new[]
        {
            "Action",
            "Entry path",
            "Destination path",
            "Destination state",
            "Size"
        });
        return builder.ToString() + FormatTable(columns, rows.Select(row => new[] { row.Action, row.EntryPath, row.DestinationPath, row.DestinationState, row.Size }));
    }

    /// <summary>
    /// Paths were already validated by ReadEntries. FileMode.Create truncates an existing file, and
    /// FileShare.None makes the open fail while another handle holds the file.
    /// </summary>
    private static void ExtractEntries(DirectoryInfo destinationDir, IReadOnlyList<ZipArchiveEntry> entries)
    {
        foreach (var entry in entries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destinationDir.FullName, entry.FullName));
            if (IsDirectoryEntry(entry.FullName))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }
            // GetDirectoryName returns null only for root paths, in which case the destination
            // itself is used.
            Directory.CreateDirectory(Path.GetDirectoryName(destinationPath) ?? destinationDir.FullName);
            using var input = entry.Open();
            using var output = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            input.CopyTo(output);
        }
    }

    /// <summary>
    /// Zip names mark directories with a trailing separator; both slash styles are accepted.
    /// </summary>
    private static bool IsDirectoryEntry(string entryPath)
    {
        return entryPath.EndsWith("/", StringComparison.Ordinal) || entryPath.EndsWith("\\", StringComparison.Ordinal);
    }

    private static string FormatEntrySize(ZipArchiveEntry entry)
    {
        if (IsDirectoryEntry(entry.FullName))
        {
            return "DIR";
        }
        return entry.Length > 0L ? ByteSize.FromBytes(entry.Length).ToString() : "DIR";
    }

    /// <summary>
    /// Builds a path like parent/.site.&lt;guid&gt;.restore for a destination named "site". Being
    /// in the same parent keeps the later MoveTo on one volume. The directory is not created here,
    /// and a leftover at that path is deleted.
    /// </summary>
    private static DirectoryInfo PrepareTempDirectory(DirectoryInfo directory, string suffix)
    {
        if (directory.Parent == null)
        {
            throw new InvalidOperationException("Directory " + directory.FullName + " has no parent");
        }
        var result = new DirectoryInfo(Path.Combine(directory.Parent.FullName, $".{directory.Name}.{Guid.NewGuid():D}.{suffix}"));
        if (result.Exists)
        {
            result.Delete(true);
        }
        return result;
    }

    /// <summary>
    /// Null checks run before Exists, so a null argument raises ArgumentNullException rather than a
    /// NullReferenceException.
    /// </summary>
    private static void EnsureArguments(FileInfo sourceFile, DirectoryInfo destinationDir)
    {
        if (sourceFile == null)
        {
            throw new ArgumentNullException("sourceFile");
        }
        if (destinationDir == null)
        {
            throw new ArgumentNullException("destinationDir");
        }
        if (!sourceFile.Exists)
        {
            throw new FileNotFoundException("Source file not found", sourceFile.FullName);
        }
        if (string.IsNullOrWhiteSpace(destinationDir.FullName))
        {
            throw new ArgumentException("Destination directory path is empty", "destinationDir");
        }
    }

    /// <summary>
    /// Empty names pass unchecked. Separators are normalized before splitting, so "a\..\x" and
    /// "a/../x" are both rejected. Only whole ".." segments count, so "a..b/c" is allowed.
    /// </summary>
    private static void EnsureSafeEntryPath(string entryPath)
    {
        if (string.IsNullOrWhiteSpace(entryPath))
        {
            return;
        }
        if (Path.IsPathRooted(entryPath))
        {
            throw new InvalidDataException("Zip entry " + entryPath + " has rooted path, this may lead to moving files outside destination directory");
        }
        var segments = entryPath.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
        for (var i = 0; i < segments.Length; i++)
        {
            if (segments[i] == "..")
            {
                throw new InvalidDataException("Zip entry " + entryPath + " contains reference to the parent directory, this may lead to moving files outside destination directory");
            }
        }
    }

    /// <summary>
    /// Only the name is compared, so a marker-named item at any depth matches.
    /// </summary>
    private static bool IsMarker(FileSystemInfo fileSystemInfo)
    {
        return string.Equals(fileSystemInfo.Name, MarkerFileName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The marker is written into the temp directory before the swap, so it moves with the tree.
    /// </summary>
    private static void WriteMarker(DirectoryInfo directory, FileInfo sourceFile)
    {
        var text = Path.Combine(directory.FullName, MarkerFileName);
        File.WriteAllText(text, "mirrored");
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Wrote restore archive marker for " + sourceFile.FullName + ": " + text);
        }
    }

    /// <summary>
    /// Swallows every error, so cleanup in Restore's finally block never replaces the exception
    /// that caused it.
    /// </summary>
    private static void TryDelete(DirectoryInfo directory)
    {
        try
        {
            if (directory != null && directory.Exists)
            {
                directory.Delete(true);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Each column's width is the longest of its header and cells. For example, "Size" (4) and "1.5
    /// KB" (6) give width 6, and cells are padded to 8. Cells beyond the header count are ignored.
    /// </summary>
    private static string FormatTable(IEnumerable<string> columns, IEnumerable<IEnumerable<string>> rows)
    {
        var headers = columns.ToList();
        var table = rows.Select(row => row.ToList()).ToList();
        var widths = new int[headers.Count];
        for (var i = 0; i < headers.Count; i++)
        {
            widths[i] = headers[i].Length;
        }
        foreach (var row in table)
        {
            for (var j = 0; j < row.Count && j < widths.Length; j++)
            {
                widths[j] = Math.Max(widths[j], row[j].Length);
            }
        }
        var sb = new StringBuilder();
        AppendRow(sb, headers, widths);
        AppendSeparator(sb, widths);
        foreach (var row in table)
        {
            AppendRow(sb, row, widths);
        }
        return sb.ToString();
    }

    private static void AppendRow(StringBuilder builder, IReadOnlyList<string> values, IReadOnlyList<int> widths)
    {
        for (var i = 0; i < widths.Count; i++)
        {
            // Rows shorter than the header print empty padded cells.
            var value = i < values.Count ? values[i] : string.Empty;
            builder.Append(value.PadRight(widths[i] + 2));
        }
        builder.AppendLine();
    }

    private static void AppendSeparator(StringBuilder builder, IReadOnlyList<int> widths)
    {
        for (var i = 0; i < widths.Count; i++)
        {
            // Two extra dashes match the two padding spaces AppendRow adds to each cell.
            builder.Append(new string('-', widths[i])).Append("--");
        }
        builder.AppendLine();
    }

    /// <summary>
    /// One table row, with fields in the same order as the plan's columns.
    /// </summary>
    private sealed record ExtractionRow(string Action, string EntryPath, string DestinationPath, string DestinationState, string Size);
}
