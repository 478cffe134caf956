/*
 * Extracts a zip archive into a folder in one of two ways. The first writes straight into the
 * destination, overwriting matching files and leaving the rest. The second builds the result in a
 * uniquely named sibling staging folder, deletes the old destination, and then moves staging into
 * its place. Both ways check the arguments, snapshot and validate every entry name, and log a text
 * table of planned actions before copying. Mirroring also drops a marker file into staging and
 * lists all existing destination content as "remove" rows, skipping markers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class ArchiveExtractor
{
    /// <summary>
    /// Suffix for the staging folder name; for destination "site" CreateStagingFolder yields
    /// ".site.&lt;32 hex digits&gt;..mirrored-archive" next to it.
    /// </summary>
    private const string MirroredArchiveFolder = ".mirrored-archive";
    private static readonly IFluentLog Log = typeof(ArchiveExtractor).PrepareLogger();

    /// <summary>
    /// Files already in the destination but absent from the archive survive; the plan is logged
    /// before copying, so its "write" and "overwrite" reflect the state before extraction.
    /// </summary>
    public static void ExtractArchive(this FileInfo zipFile, DirectoryInfo destinationFolder)
    {
        EnsureArchiveExists(zipFile, destinationFolder);

        // Created before the archive is opened or validated, so it remains even when a later step
        // throws.
        destinationFolder.Create();
        using var archive = ZipFile.OpenRead(zipFile.FullName);
        // Every entry name is validated here, before any entry is written.
        var entries = GetEntriesSnapshot(archive);

        Log.Info(BuildTextManifest("Unpacked files from archive", zipFile, destinationFolder, BuildArchiveRows(destinationFolder, entries)));
        CopyArchiveEntries(destinationFolder, entries);
    }

    /// <summary>
    /// Success returns true; every failure surfaces as an exception, so false is never returned.
    /// </summary>
    public static bool TryExtractArchive(this FileInfo zipFile, DirectoryInfo destinationFolder)
    {
        EnsureArchiveExists(zipFile, destinationFolder);

        var parent = destinationFolder.Parent;
        if (parent is not null)
        {
            // The parent must exist because the staging folder is created inside it and later
            // moved to the destination path.
            parent.Create();
        }

        // Throws outside the try when the destination has no parent, so the finally cleanup does
        // not run for that case.
        var stagingFolder = CreateStagingFolder(destinationFolder, MirroredArchiveFolder);
        var completed = false;
        var destinationDeleted = false;
        try
        {
            // The archive is disposed at the end of this block, before the old destination is
            // deleted or staging is moved.
            using (var archive = ZipFile.OpenRead(zipFile.FullName))
            {
                var entries = GetEntriesSnapshot(archive);
                // Rows are computed while the old destination still exists, so the "remove" rows
                // list exactly what the swap below will discard.
                var rows = BuildMirrorRows(destinationFolder, entries);

                if (!stagingFolder.Exists)
                {
                    stagingFolder.Create();
                }
                // Written into staging so it ends up inside the new destination; BuildMirrorRows
                // skips it the next time this folder is mirrored.
                WriteMirrorMarker(stagingFolder, zipFile);
                Log.Info(BuildTextManifest("Mirroring files following archive", zipFile, destinationFolder, rows));
                CopyArchiveEntries(stagingFolder, entries);
            }

            // MoveTo needs the target path to be free, so the old folder goes first; between these
            // two steps the destination does not exist.
            if (destinationFolder.Exists)
            {
                destinationFolder.Delete(true);
                destinationDeleted = true;
            }

            stagingFolder.MoveTo(destinationFolder.FullName);
            completed = true;
            return true;
        }
        finally
        {
            if (!completed && !destinationDeleted)
            {
                // Runs on any exception before the old destination is deleted, including validation
                // failures and a failed delete, so partly written staging folders do not pile up next
                // to the destination; after the delete the staging folder holds the only copy and is kept.
                DeleteFolderQuietly(stagingFolder);
            }
        }
    }

    /// <summary>
    /// Collecting into a list lets one bad name abort before any write, and lets the entries be
    /// walked twice, once for the plan and once for the copy.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> GetEntriesSnapshot(ZipArchive archive)
    {
        var entries = new List<ZipArchiveEntry>();
        foreach (var entry in archive.Entries)
        {
            ValidateArchiveEntryName(entry.FullName);
            entries.Add(entry);
        }
        return entries;
    }

    private static IReadOnlyList<ExtractionPlanItem> BuildArchiveRows(
        DirectoryInfo destinationFolder,
        IReadOnlyList<ZipArchiveEntry> entries)
    {
        var result = new List<ExtractionPlanItem>();
        foreach (var entry in entries)
        {
            // For destination "/out" and entry "a/b.txt" this gives "/out/a/b.txt".
            var destinationPath = Path.GetFullPath(Path.Combine(destinationFolder.FullName, entry.FullName));
            var destinationState = File.Exists(destinationPath)
                ? "file"
                : Directory.Exists(destinationPath)
                    ? "directory"
                    : "missing";
            // A trailing separator marks a directory entry, the same test as IsDirectoryEntry.
            var action = entry.FullName.EndsWith("/", StringComparison.Ordinal) || entry.FullName.EndsWith("\\", StringComparison.Ordinal)
                ? "create dir"
                : destinationState == "missing" ? "write" : "overwrite";

            result.Add(new ExtractionPlanItem(
                action,
                entry.FullName,
                destinationPath,
                destinationState,
                GetArchiveEntrySize(entry)));
        }

        return result;
    }

    private static IReadOnlyList<ExtractionPlanItem> BuildMirrorRows(
        DirectoryInfo destinationFolder,
        IReadOnlyList<ZipArchiveEntry> entries)
    {
        // Archive rows come first, then one "remove" row for each existing file or directory at
        // any depth, even when the archive holds the same path.
        var rows = BuildArchiveRows(destinationFolder, entries).ToList();
        var destinationEntries = destinationFolder.Exists
            ? destinationFolder.GetFileSystemInfos("*", SearchOption.AllDirectories)
            : Array.Empty<FileSystemInfo>();

        for (var i = 0; i < destinationEntries.Length; i++)
        {
            var destinationEntry = destinationEntries[i];
            if (IsMirrorMarker(destinationEntry))
            {
                continue;
            }

            var relativePath = Path.GetRelativePath(destinationFolder.FullName, destinationEntry.FullName);
            rows.Add(new ExtractionPlanItem(
                "remove",
                relativePath,
                destinationEntry.FullName,
                destinationEntry is FileInfo existingFile ? $"file ({ByteSizeLib.ByteSize.FromBytes(existingFile.Length)})" : "directory",
                destinationEntry is FileInfo file ? ByteSizeLib.ByteSize.FromBytes(file.Length).ToString() : "dir"));
        }

        return rows;
    }

    private static string BuildTextManifest(
        string operation,
        FileInfo zipFile,
        DirectoryInfo destinationFolder,
        IReadOnlyList<ExtractionPlanItem> rows)
    {
        return $"[{operation}] {zipFile.FullName} => {destinationFolder.FullName}{Environment.NewLine}" +
               TextTable(new[] { "Action", "Entry", "Destination", "Existing", "Size" }, rows.Select(x => new[]
               {
                   x.Action,
                   x.EntryPath,
                   x.DestinationPath,
                   x.DestinationState,
                   x.Size,
               }));
    }

    private static void CopyArchiveEntries(DirectoryInfo destinationFolder, IReadOnlyList<ZipArchiveEntry> entries)
    {
        foreach (var entry in entries)
        {
            // Resolved against the folder passed in, which is the staging folder when mirroring.
            var destinationPath = Path.GetFullPath(Path.Combine(destinationFolder.FullName, entry.FullName));
            if (IsDirectoryEntry(entry.FullName))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            var parent = Path.GetDirectoryName(destinationPath);
            // Falls back to the target folder if GetDirectoryName returns null.
            Directory.CreateDirectory(parent ?? destinationFolder.FullName);
            using var source = entry.Open();
            // FileMode.Create truncates an existing file, so overwrites leave no old tail bytes.
            using var destination = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            source.CopyTo(destination);
        }
    }

    private static bool IsDirectoryEntry(string entryPath)
    {
        return entryPath.EndsWith("/", StringComparison.Ordinal) || entryPath.EndsWith("\\", StringComparison.Ordinal);
    }

    private static string GetArchiveEntrySize(ZipArchiveEntry entry)
    {
        if (IsDirectoryEntry(entry.FullName))
        {
            return "dir";
        }

        // Empty files also show "dir" in the size column.
        if (entry.Length <= 0)
        {
            return "dir";
        }

        return ByteSizeLib.ByteSize.FromBytes(entry.Length).ToString();
    }

    private static DirectoryInfo CreateStagingFolder(DirectoryInfo destinationFolder, string suffix)
    {
        var parent = destinationFolder.Parent;
        if (parent is null)
        {
            throw new InvalidOperationException($"Folder {destinationFolder.FullName} has no parent, could not create staging folder");
        }

        // The new GUID makes each staging name unique, so the existence check below normally finds
        // nothing.
        var stagingPath = Path.Combine(parent.FullName, $".{destinationFolder.Name}.{Guid.NewGuid():N}.{suffix}");
        var stagingFolder = new DirectoryInfo(stagingPath);
        if (stagingFolder.Exists)
        {
            stagingFolder.Delete(true);
        }

        return stagingFolder;
    }

    private static void EnsureArchiveExists(FileInfo zipFile, DirectoryInfo destinationFolder)
    {
        if (zipFile is null)
        {
            throw new ArgumentNullException(nameof(zipFile));
        }

        if (destinationFolder is null)
        {
            throw new ArgumentNullException(nameof(destinationFolder));
        }

        if (!zipFile.Exists)
        {
            throw new FileNotFoundException("Zip file not found", zipFile.FullName);
        }

        if (string.IsNullOrWhiteSpace(destinationFolder.FullName))
        {
            throw new ArgumentException("Destination folder is undefined", nameof(destinationFolder));
        }
    }

    private static void ValidateArchiveEntryName(string entryName)
    {
        // Empty or whitespace names are let through without further checks.
        if (string.IsNullOrWhiteSpace(entryName))
        {
            return;
        }

        if (Path.IsPathRooted(entryName))
        {
            throw new InvalidDataException("Archive entry " + entryName + " is rooted path");
        }

        // Both separator kinds are mapped to the platform separator, so "x/../y" and "x\..\y" are
        // rejected on any OS. Only whole ".." segments fail, so "a..b" passes.
        var normalized = entryName.Replace('/', Path.DirectorySeparatorChar)
            .Replace('\\', Path.DirectorySeparatorChar);
        var segments = normalized.Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
        for (var i = 0; i < segments.Length; i++)
        {
            if (segments[i] == "..")
            {
                throw new InvalidDataException("Archive entry " + entryName + " escapes destination folder");
            }
        }
    }

    private static void WriteMirrorMarker(DirectoryInfo folder, FileInfo zipFile)
    {
        var markerPath = Path.Combine(folder.FullName, ".mirror-marker");
        File.WriteAllText(markerPath, "Mirrored from archive");
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Created mirror marker for {zipFile.FullName}: {markerPath}");
        }
    }

    private static bool IsMirrorMarker(FileSystemInfo entry)
    {
        // Matched by name alone, ignoring case, at any depth, so any file or folder with this name
        // is left out of the "remove" rows.
        return string.Equals(entry.Name, ".mirror-marker", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Swallows every exception so a failed cleanup in the finally block cannot replace the
    /// exception that caused it.
    /// </summary>
    private static void DeleteFolderQuietly(DirectoryInfo folder)
    {
        try
        {
            if (!(folder is null) && folder.Exists)
            {
                folder.Delete(true);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Each column is as wide as its longest header or cell; cells beyond the header count are
    /// ignored. A 4-character header over a 6-character cell gives width 6.
    /// </summary>
    private static string TextTable(IEnumerable<string> header, IEnumerable<IEnumerable<string>> rows)
    {
        var headerRow = header.ToList();
        var allRows = rows.Select(x => x.ToList()).ToList();
        var columnWidths = new int[headerRow.Count];
        for (var i = 0; i < headerRow.Count; i++)
        {
            columnWidths[i] = headerRow[i].Length;
        }

        foreach (var row in allRows)
        {
            for (var i = 0; i < row.Count && i < columnWidths.Length; i++)
            {
                columnWidths[i] = Math.Max(columnWidths[i], row[i].Length);
            }
        }

        var builder = new System.Text.StringBuilder();
        AppendLine(builder, headerRow, columnWidths);
        AppendSeparator(builder, columnWidths);
        foreach (var row in allRows)
        {
            AppendLine(builder, row, columnWidths);
        }

        return builder.ToString();
    }

    private static void AppendLine(System.Text.StringBuilder builder, IReadOnlyList<string> columns, IReadOnlyList<int> widths)
    {
        for (var i = 0; i < widths.Count; i++)
        {
            var value = i < columns.Count ? columns[i] : string.Empty;
            // Each cell is padded to width plus 2, so a width-6 column takes 8 characters, and the
            // last column also carries trailing spaces.
            builder.Append(value.PadRight(widths[i] + 2));
        }

        builder.AppendLine();
    }

    private static void AppendSeparator(System.Text.StringBuilder builder, IReadOnlyList<int> widths)
    {
        for (var i = 0; i < widths.Count; i++)
        {
            // The dash run matches the column width and is followed by the same two-space gap,
            // lining up with the padded cells.
            builder.Append(new string('-', widths[i]))
                .Append("  ");
        }

        builder.AppendLine();
    }

    /// <summary>
    /// One row of the logged plan; all five fields are already formatted strings.
    /// </summary>
    private sealed record ExtractionPlanItem(string Action, string EntryPath, string DestinationPath, string DestinationState, string Size);
}
