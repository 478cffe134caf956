/*
 * Extracts a zip archive into a directory in one of two ways: straight over whatever is already
 * there, or by building a sibling staging directory and swapping it in for the destination. Both
 * ways validate the arguments and check every entry path before anything is extracted. Both then
 * log a padded table describing each entry and its target, and copy the entry streams to disk. The
 * swap path also writes a marker file into the staged tree, deletes the old destination and
 * renames the staging directory onto it. Any failure before that rename removes the staging
 * directory and lets the exception propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ByteSizeLib;
using JetBrains.Annotations;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class ArchiveMirror
{
    private static readonly IFluentLog Log = typeof(ArchiveMirror).PrepareLogger();

    /// <summary>
    /// Written into every swapped-in tree and skipped when existing items are listed; matching is
    /// case-insensitive.
    /// </summary>
    private const string MarkerFileName = ".mirrored-archive";

    /// <summary>
    /// Existing files with the same relative path are overwritten and other existing content is
    /// left in place; nothing is undone if extraction stops partway.
    /// </summary>
    public static void MirrorArchive(FileInfo archive, DirectoryInfo destination)
    {
        ValidateArguments(archive, destination);
        destination.Create();

        using var zipArchive = ZipFile.OpenRead(archive.FullName);
        // Every entry is validated here, so a bad path anywhere in the archive throws before any
        // file is written.
        var entries = ReadEntries(zipArchive);
        Log.Info(FormatReport("extracting archive (#{Entries})", archive, destination, DescribeEntries(destination, entries)));
        ExtractEntries(destination, entries);
    }

    /// <summary>
    /// Returns true when the swap completes; every failure path leaves by an exception, because the
    /// catch only rethrows.
    /// </summary>
    public static bool TryMirrorArchive(FileInfo archive, DirectoryInfo destination)
    {
        ValidateArguments(archive, destination);
        // The staging directory is created beside the destination, so the parent must exist and
        // the final move stays within one parent directory.
        destination.Parent?.Create();
        var stagingDirectory = PrepareStagingDirectory(destination, "(mirroring update)");
        var isMoved = false;

        try
        {
            // The archive is closed by the end of this block, before the old destination is
            // deleted and the staged tree is moved.
            using (var zipArchive = ZipFile.OpenRead(archive.FullName))
            {
                var entries = ReadEntries(zipArchive);
                Log.Info(FormatReport("extracting archive (#{Entries})", archive, destination, DescribeMirroring(destination, entries)));
                stagingDirectory.Create();
                ExtractEntries(stagingDirectory, entries);
                // The marker is written into staging so that it arrives with the rename rather
                // than in a separate step.
                WriteMarkerFile(stagingDirectory, archive);
            }

            // MoveTo fails if the target already exists, so the old tree is removed first; between
            // this delete and the move, no destination directory exists.
            if (destination.Exists)
            {
                destination.Delete(recursive: true);
            }

            stagingDirectory.MoveTo(destination.FullName);
            // This flag is set only after the rename succeeds; the finally block reads it to
            // decide whether staging is left over.
            isMoved = true;
            return true;
        }
        catch
        {
            throw;
        }
        finally
        {
            // This cleanup runs after a bad entry, an IO error or a failed delete, and errors from
            // the cleanup itself are swallowed.
            if (!isMoved)
            {
                TryDeleteDirectory(stagingDirectory);
            }
        }
    }

    [ItemNotNull]
    private static IReadOnlyList<ZipArchiveEntry> ReadEntries(ZipArchive zipArchive)
    {
        var entries = new List<ZipArchiveEntry>();
        foreach (var entry in zipArchive.Entries)
        {
            ValidateEntryPath(entry.FullName);
            entries.Add(entry);
        }

        return entries;
    }

    [ItemNotNull]
    private static IReadOnlyList<MirrorEntry> DescribeEntries(DirectoryInfo destination, [ItemNotNull] IReadOnlyList<ZipArchiveEntry> entries)
    {
        var result = new List<MirrorEntry>();
        foreach (var entry in entries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destination.FullName, entry.FullName));
            var destinationState = File.Exists(destinationPath) ? "FILE | msg: overwritten"
                : Directory.Exists(destinationPath) ? "DIR | msg: overwritten"
                : "NEW";
            result.Add(new MirrorEntry(
                entry.FullName.EndsWith("/", StringComparison.Ordinal) ||
                entry.FullName.EndsWith("\\", StringComparison.Ordinal)
                    ? "DIR"
                    : destinationState == "NEW"
                        ? "NEW-FILE"
                        : "FILE",
                entry.FullName,
                destinationPath,
                destinationState,
                FormatEntrySize(entry)
            ));
        }

        return result;
    }

    [ItemNotNull]
    private static IReadOnlyList<MirrorEntry> DescribeMirroring(DirectoryInfo destination, [ItemNotNull] IReadOnlyList<ZipArchiveEntry> entries)
    {
        var result = DescribeEntries(destination, entries).ToList();

        var existingItems = destination.Exists
            ? destination.GetFileSystemInfos("*", SearchOption.AllDirectories)
            : Array.Empty<FileSystemInfo>();

        for (var index = 0; index < existingItems.Length; index++)
        {
            var existingItem = existingItems[index];
            if (IsMarkerFile(existingItem))
            {
                continue;
            }

            var relativePath = Path.GetRelativePath(destination.FullName, existingItem.FullName);
            // Files report their current size; directories report "overwrite NONE" and the size
            // DIR.
            result.Add(new MirrorEntry("FOUND", relativePath, existingItem.FullName, existingItem is FileInfo { } existingFile ? $"overwrite {ByteSize.FromBytes(existingFile.Length)}" : "overwrite NONE", existingItem is FileInfo { } sizedFile ? ByteSize.FromBytes(sizedFile.Length).ToString() : "DIR"));
        }

        return result;
    }

    private static string FormatReport(string title, FileInfo archive, DirectoryInfo destination, [ItemNotNull] IReadOnlyList<MirrorEntry> entries)
    {
        var header = $"[{title}] source: {archive.FullName}, destination: {destination.FullName}{Environment.NewLine}";
        // The header order must match the order of cells built from each MirrorEntry.
        return header + FormatTable(new[] { "ACTION", "ENTRY", "DESTINATION PATH", "DESTINATION STATE", "SIZE" }, entries.Select(entry => new[] { entry.Action, entry.EntryPath, entry.DestinationPath, entry.DestinationState, entry.Size }));
    }

    private static void ExtractEntries(DirectoryInfo destination, [ItemNotNull] IReadOnlyList<ZipArchiveEntry> entries)
    {
        foreach (var entry in entries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destination.FullName, entry.FullName));
            if (IsDirectoryEntry(entry.FullName))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            // Creates the parent folders of file entries even when the archive has no directory
            // entries for them; the fallback applies when GetDirectoryName returns null.
            Directory.CreateDirectory(Path.GetDirectoryName(destinationPath) ?? destination.FullName);
            using var entryStream = entry.Open();
            using var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            entryStream.CopyTo(fileStream);
        }
    }

    private static bool IsDirectoryEntry(string entryPath)
    {
        return entryPath.EndsWith("/", StringComparison.Ordinal) || entryPath.EndsWith("\\", StringComparison.Ordinal);
    }

    /// <summary>
    /// Directory entries report DIR, and file entries with a positive uncompressed Length are
    /// formatted with ByteSize.
    /// </summary>
    private static string FormatEntrySize(ZipArchiveEntry entry)
    {
        if (IsDirectoryEntry(entry.FullName))
        {
            return "DIR";
        }

        return entry.Length > 0
            ? ByteSize.FromBytes(entry.Length).ToString()
            : "DIR";
    }

    private static DirectoryInfo PrepareStagingDirectory(DirectoryInfo destination, string suffix)
    {
        var parent = destination.Parent ?? throw new InvalidOperationException("directory has unexpectedly empty parent: " + destination.FullName + " (parent folder is probably the root folder)");

        var stagingDirectory = new DirectoryInfo(Path.Combine(parent.FullName, $".{destination.Name}.{Guid.NewGuid():N}.{suffix}"));
        if (stagingDirectory.Exists)
        {
            stagingDirectory.Delete(recursive: true);
        }

        return stagingDirectory;
    }

    private static void ValidateArguments(FileInfo archive, DirectoryInfo destination)
    {
        if (archive is null)
        {
            throw new ArgumentNullException(nameof(archive));
        }

        if (destination is null)
        {
            throw new ArgumentNullException(nameof(destination));
        }

        if (!archive.Exists)
        {
            throw new FileNotFoundException("archive doesn't exist", archive.FullName);
        }

        if (string.IsNullOrWhiteSpace(destination.FullName))
        {
            throw new ArgumentException("invalid directory path", nameof(destination));
        }
    }

    private static void ValidateEntryPath(string entryPath)
    {
        if (string.IsNullOrWhiteSpace(entryPath))
        {
            return;
        }

        if (Path.IsPathRooted(entryPath))
        {
            throw new InvalidDataException("invalid archive entry: " + entryPath + ", path is rooted");
        }

        var segments = entryPath.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
        for (var index = 0; index < segments.Length; index++)
        {
            var segment = segments[index];
            if (segment == "..")
            {
                throw new InvalidDataException("invalid archive entry: " + entryPath + ", path contains parent directory reference");
            }
        }
    }

    private static bool IsMarkerFile(FileSystemInfo item)
    {
        return string.Equals(item.Name, MarkerFileName, StringComparison.OrdinalIgnoreCase);
    }

    private static void WriteMarkerFile(DirectoryInfo directory, FileInfo archive)
    {
        var markerPath = Path.Combine(directory.FullName, MarkerFileName);
        File.WriteAllText(markerPath, "tordalor-mirrored-archive");
        if (Log.IsDebugEnabled)
        {
            Log.Debug("[ExtractToDirectory] created marker file, source: " + archive.FullName + ", destination: " + markerPath);
        }
    }

    private static void TryDeleteDirectory(DirectoryInfo directory)
    {
        try
        {
            if (directory != null && directory.Exists)
            {
                directory.Delete(recursive: true);
            }
        }
        catch
        {
        }
    }

    [NotNull]
    private static string FormatTable([ItemNotNull] IEnumerable<string> headers, [ItemNotNull] IEnumerable<IEnumerable<string>> rows)
    {
        var headerList = headers.ToList();
        var rowList = rows.Select(row => row.ToList()).ToList();

        var widths = new int[headerList.Count];
        for (var column = 0; column < headerList.Count; column++)
        {
            widths[column] = headerList[column].Length;
        }

        foreach (var row in rowList)
        {
            for (var column = 0; column < row.Count && column < widths.Length; column++)
            {
                widths[column] = Math.Max(widths[column], row[column].Length);
            }
        }

        var builder = new StringBuilder();
        AppendRow(builder, headerList, widths);
        AppendSeparator(builder, widths);
        foreach (var row in rowList)
        {
            AppendRow(builder, row, widths);
        }

        return builder.ToString();
    }

    private static void AppendRow(StringBuilder builder, [ItemNotNull] IReadOnlyList<string> cells, [ItemNotNull] IReadOnlyList<int> widths)
    {
        // Missing cells print as empty, and each column is followed by two spaces of padding.
        for (var column = 0; column < widths.Count; column++)
        {
            var cell = column < cells.Count ? cells[column] : string.Empty;
            builder.Append(cell.PadRight(widths[column] + 2));
        }

        builder.AppendLine();
    }

    private static void AppendSeparator(StringBuilder builder, [ItemNotNull] IReadOnlyList<int> widths)
    {
        // The dashes plus two spaces line up with the PadRight(width + 2) used for each row.
        for (var column = 0; column < widths.Count; column++)
        {
            var width = widths[column];
            builder.Append(new string('-', width)).Append("  ");
        }

        builder.AppendLine();
    }

    /// <summary>
    /// One row of the logged table, with its fields in column order.
    /// </summary>
    private sealed record MirrorEntry(string Action, string EntryPath, string DestinationPath, string DestinationState, string Size);
}
