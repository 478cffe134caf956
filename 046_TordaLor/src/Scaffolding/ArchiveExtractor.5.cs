/*
 * Extracts a zip archive into a directory, either straight in place or through a staging sibling
 * that is swapped in by renaming. Both public paths validate the arguments, check every entry name
 * for rooted paths and '..' segments before any entry is written, log a table of each entry's
 * destination and state, and then write the entries. The replace path also writes an empty marker
 * file into the staged tree, moves any existing destination aside, moves the staging directory
 * into place, and deletes leftovers on a best-effort basis. Table rendering pads every column to
 * its widest cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class ArchiveExtractor
{
    private static readonly IFluentLog Logger = typeof(ArchiveExtractor).PrepareLogger();

    /// <summary>
    /// Empty file written at the root of each staged tree; IsMirroredEntry matches this name
    /// case-insensitively at any depth, so such markers are left out of the existing-entry listing.
    /// </summary>
    private const string MirroredArchiveMarkerFileName = ".mirrored-archive";

    /// <summary>
    /// Extracts into mirrorPath in place: files with the same relative path are overwritten, other
    /// files already there are left untouched, and no marker file is written.
    /// </summary>
    public static void ExtractArchive(FileInfo archivePath, DirectoryInfo mirrorPath)
    {
        EnsureValidCreateRequest(archivePath, mirrorPath);

        mirrorPath.Create();

        using var archive = ZipFile.OpenRead(archivePath.FullName);
        // All entry names are validated here, before WriteEntries runs, so a rejected name throws
        // after the directory is created but before any file is extracted.
        IReadOnlyList<ZipArchiveEntry> entries = NormalizeEntries(archive);

        Logger.Info(BuildCreatedSummary("Mirror create completed", archivePath, mirrorPath, BuildMirrorPlan(mirrorPath, entries)));

        WriteEntries(mirrorPath, entries);
    }

    /// <summary>
    /// Builds the full tree in a staging sibling and publishes it by directory renames, so a
    /// failure during extraction leaves the existing destination untouched. It returns true
    /// whenever it returns normally; failures surface as exceptions.
    /// </summary>
    public static bool ExtractArchiveSafely(FileInfo archivePath, DirectoryInfo destinationPath)
    {
        var replaced = false;
        EnsureValidCreateRequest(archivePath, destinationPath);

        var parentDirectory = destinationPath.Parent;
        if (parentDirectory is not null)
        {
            // The staging and backup siblings live under this parent, so it must exist before they
            // are created or moved into it.
            parentDirectory.Create();
        }

        var mirrorStaging = CreateUniqueSiblingDirectory(destinationPath, ".mirror-staging");
        var destinationWasPublished = false;
        try
        {
            // The archive is disposed before the renames below, once every entry has been copied
            // out.
            using (var archive = ZipFile.OpenRead(archivePath.FullName))
            {
                var entries = NormalizeEntries(archive);
                // The plan is computed against the live destination, listing the archive entries
                // plus any existing files and folders other than marker files.
                Logger.Info(
                    BuildCreatedSummary(
                        "Mirror replace completed",
                        archivePath,
                        destinationPath,
                        BuildPlanWithExistingEntries(destinationPath, entries)));

                mirrorStaging.Create();
                WriteEntries(mirrorStaging, entries);
                WriteMirrorMarker(mirrorStaging, archivePath);
            }

            // The old destination is moved aside before the move because Directory.MoveTo fails when
            // the target already exists. Between this rename and the move, the destination path
            // briefly does not exist.
            string? previousDestinationPath = null;
            if (destinationPath.Exists)
            {
                previousDestinationPath = CreateUniqueSiblingDirectory(destinationPath, ".mirror-previous").FullName;
                Directory.Move(destinationPath.FullName, previousDestinationPath);
            }

            try
            {
                // If publishing fails, the old tree is renamed back so the destination path holds
                // its previous contents again before the exception is rethrown.
                mirrorStaging.MoveTo(destinationPath.FullName);
            }
            catch
            {
                if (previousDestinationPath != null)
                {
                    Directory.Move(previousDestinationPath, destinationPath.FullName);
                }

                throw;
            }

            // Set only after the move succeeds, so the finally block does not delete the tree that
            // now lives at the destination path.
            destinationWasPublished = true;
            replaced = true;
            if (previousDestinationPath != null)
            {
                // A failure deleting the old tree is swallowed, so the call still succeeds and the
                // backup sibling may remain on disk.
                DeleteDirectoryBestEffort(new DirectoryInfo(previousDestinationPath));
            }
        }
        finally
        {
            if (!destinationWasPublished)
            {
                DeleteDirectoryBestEffort(mirrorStaging);
            }
        }

        return replaced;
    }

    /// <summary>
    /// Returns the entries in archive order, unchanged; building the list first means every name is
    /// checked before any caller starts writing. Any unsafe name throws InvalidDataException and
    /// stops the whole extraction.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> NormalizeEntries(ZipArchive archive)
    {
        var normalized = new List<ZipArchiveEntry>();
        foreach (var entry in archive.Entries)
        {
            EnsureSafeEntryName(entry.FullName);
            normalized.Add(entry);
        }

        return normalized;
    }

    private static IReadOnlyList<PlannedCopyItem> BuildMirrorPlan(
        DirectoryInfo destinationRoot,
        IReadOnlyList<ZipArchiveEntry> archiveEntries)
    {
        var plan = new List<PlannedCopyItem>();
        foreach (var entry in archiveEntries)
        {
            // Example: root /data/out and entry docs/a.txt give /data/out/docs/a.txt; the state is
            // read from the disk before anything is written.
            var absolutePath = Path.GetFullPath(Path.Combine(destinationRoot.FullName, entry.FullName));
            var state = File.Exists(absolutePath) 
                ? "File" 
                : Directory.Exists(absolutePath)
                    ? "Directory"
                    : "Missing";
            // Entries ending in either separator become mkdir; other entries are create when
            // nothing exists at the path and update otherwise.
            var entryAction = entry.FullName.EndsWith("/", StringComparison.Ordinal) || entry.FullName.EndsWith("\\", StringComparison.Ordinal)
                ? "mkdir"
                : state == "Missing"
                    ? "create"
                    : "update";

            plan.Add(new PlannedCopyItem(entryAction, entry.FullName, absolutePath, state, FormatEntrySize(entry)));
        }

        return plan;
    }

    private static IReadOnlyList<PlannedCopyItem> BuildPlanWithExistingEntries(
        DirectoryInfo mirrorRoot,
        IReadOnlyList<ZipArchiveEntry> archiveEntries)
    {
        var plannedRoot = BuildMirrorPlan(mirrorRoot, archiveEntries).ToList();
        // Lists every file and folder under the root recursively; a missing root yields an empty
        // list, so only archive rows appear.
        var mirrorExists = mirrorRoot.Exists ? mirrorRoot.GetFileSystemInfos("*", SearchOption.AllDirectories) : Array.Empty<FileSystemInfo>();
        foreach (var entry in mirrorExists)
        {
            if (IsMirroredEntry(entry))
            {
                continue;
            }

            // Existing items are appended after the archive rows, so a path present in both
            // appears twice in the table.
            var relativePath = Path.GetRelativePath(mirrorRoot.FullName, entry.FullName);
            plannedRoot.Add(new PlannedCopyItem(
                "mkdir",
                relativePath,
                entry.FullName,
                entry is FileInfo file ? $"File ({ByteSize.FromBytes(file.Length)})" : "Directory",
                entry is FileInfo { } file2 ? $"{ByteSize.FromBytes(file2.Length)}" : "Directory size"));
        }

        return plannedRoot;
    }

    private static string BuildCreatedSummary(
        string actionLabel,
        FileInfo archivePath,
        DirectoryInfo destinationRoot,
        IReadOnlyList<PlannedCopyItem> plan)
    {
        var header = $"[{actionLabel}] Archive path: {archivePath.FullName}, payload root: {destinationRoot.FullName}{Environment.NewLine}";
        return header + RenderAsciiTable(
            new[] { "Entry Action", "Note", "Destination", "Destination State", "Entry Size" },
            plan.Select(item => new[] { item.Action, item.EntryPath, item.DestinationPath, item.DestinationState, item.Size }));
    }

    private static void EnsureValidCreateRequest(FileInfo archivePath, DirectoryInfo destinationPath)
    {
        if (archivePath == null)
        {
            throw new ArgumentNullException(nameof(archivePath));
        }

        if (destinationPath == null)
        {
            throw new ArgumentNullException(nameof(destinationPath));
        }

        if (!archivePath.Exists)
        {
            throw new FileNotFoundException("Archive not found.", archivePath.FullName);
        }

        if (string.IsNullOrWhiteSpace(destinationPath.FullName))
        {
            throw new ArgumentException("Destination path must be set.", nameof(destinationPath));
        }
    }

    /// <summary>
    /// Blank names pass without checks. Separators of both kinds are normalized before splitting,
    /// so 'a/../b' and 'a\..\b' are both rejected, while names like '..foo' pass because only whole
    /// '..' segments are refused.
    /// </summary>
    private static void EnsureSafeEntryName(string entryName)
    {
        if (string.IsNullOrWhiteSpace(entryName))
        {
            return;
        }

        if (Path.IsPathRooted(entryName))
        {
            throw new InvalidDataException($"Refusing to extract absolute archive entry path: {entryName}");
        }

        var parts = entryName.Replace('/', Path.DirectorySeparatorChar)
            .Replace('\\', Path.DirectorySeparatorChar)
            .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);

        for (var i = 0; i < parts.Length; i++)
        {
            if (parts[i] == "..")
            {
                throw new InvalidDataException($"Refusing path traversal entry: {entryName}");
            }
        }
    }

    private static bool IsMirroredEntry(FileSystemInfo entry)
    {
        return string.Equals(entry.Name, MirroredArchiveMarkerFileName, StringComparison.OrdinalIgnoreCase);
    }

    private static void WriteMirrorMarker(DirectoryInfo mirrorRoot, FileInfo sourceArchive)
    {
        var markerPath = Path.Combine(mirrorRoot.FullName, MirroredArchiveMarkerFileName);
        File.WriteAllText(
            markerPath,
            string.Empty);
        if (Logger.IsDebugEnabled)
        {
            Logger.Debug($"Created mirrored destination for {sourceArchive.FullName} at {markerPath}");
        }
    }

    private static void DeleteDirectoryBestEffort(DirectoryInfo directory)
    {
        try
        {
            if (directory != null)
            {
                if (directory.Exists)
                {
                    directory.Delete(recursive: true);
                }
            }
        }
        catch
        {
            // Best-effort cleanup only.
        }
    }

    private static void WriteEntries(
        DirectoryInfo destinationRoot,
        IReadOnlyList<ZipArchiveEntry> entries)
    {
        foreach (var entry in entries)
        {
            // Paths are combined the same way as in BuildMirrorPlan, so the logged destinations
            // match the written ones.
            var absolutePath = Path.GetFullPath(Path.Combine(destinationRoot.FullName, entry.FullName));

            if (IsDirectoryEntry(entry.FullName))
            {
                Directory.CreateDirectory(absolutePath);
                continue;
            }

            // Parent folders are created for every file because an archive can list a file without
            // listing its directory.
            var parent = Path.GetDirectoryName(absolutePath) ?? destinationRoot.FullName;

            Directory.CreateDirectory(parent);

            using var entryStream = entry.Open();
            // FileMode.Create truncates an existing file, so re-extracting replaces its content
            // rather than appending to it.
            using var fileStream = new FileStream(absolutePath, FileMode.Create, FileAccess.Write, FileShare.None);
            entryStream.CopyTo(fileStream);
        }
    }

    private static bool IsDirectoryEntry(string entryFullPath)
    {
        return entryFullPath.EndsWith("/", StringComparison.Ordinal) || entryFullPath.EndsWith("\\", StringComparison.Ordinal);
    }

    private static string FormatEntrySize(ZipArchiveEntry entry)
    {
        if (IsDirectoryEntry(entry.FullName))
        {
            return "Directory";
        }

        // Entries whose reported length is zero or less get the same label as directory entries.
        if (entry.Length <= 0)
        {
            return "Directory";
        }

        return $"{ByteSize.FromBytes(entry.Length)}";
    }

    /// <summary>
    /// Creates a destination path next to the one that will receive extracted archive contents.
    /// This keeps the actual swap a rename/move.
    /// </summary>
    private static DirectoryInfo CreateUniqueSiblingDirectory(DirectoryInfo destinationPath, string suffix)
    {
        var parent = destinationPath.Parent;
        if (parent is null)
        {
            throw new InvalidOperationException($"Destination path {destinationPath.FullName} does not have a parent directory.");
        }

        // Example: destination /data/out with suffix .mirror-staging gives /data/.out.<32 hex
        // digits>..mirror-staging, since the format adds its own dot before the suffix. Only the
        // path is chosen here; the directory is not created.
        var stagingPath = new DirectoryInfo(
            Path.Combine(
                parent.FullName,
                $".{destinationPath.Name}.{Guid.NewGuid():N}.{suffix}"));
        // A fresh GUID makes a collision unlikely; if one occurs, the existing directory is
        // removed so the caller starts from an empty path.
        if (stagingPath.Exists)
        {
            stagingPath.Delete(recursive: true);
        }

        return stagingPath;
    }

    private static string RenderAsciiTable(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> rows)
    {
        var headerRow = headers.ToList();
        var bodyRows = rows.Select(x => x.ToList()).ToList();

        // Each column starts at its header width and grows to the longest cell. Example: header
        // 'Note' (4) and cell 'docs/a.txt' (10) give width 10, and every cell in that column is
        // then padded to 12.
        var widths = new int[headerRow.Count];
        for (var i = 0; i < headerRow.Count; i++)
        {
            widths[i] = headerRow[i].Length;
        }

        foreach (var row in bodyRows)
        {
            // Cells beyond the header count are ignored; shorter rows are filled with empty cells
            // in RenderRow.
            for (var i = 0; i < row.Count && i < widths.Length; i++)
            {
                widths[i] = Math.Max(widths[i], row[i].Length);
            }
        }

        var body = new StringBuilder();

        RenderRow(body, headerRow, widths);
        // This overload writes the dashed separator under the header, one run of dashes per column
        // followed by two spaces to match the cell padding.
        RenderRow(body, widths);

        foreach (var row in bodyRows)
        {
            RenderRow(body, row, widths);
        }

        return body.ToString();
    }

    private static void RenderRow(StringBuilder sb, IReadOnlyList<string> values, IReadOnlyList<int> widths)
    {
        for (var i = 0; i < widths.Count; i++)
        {
            var value = i < values.Count ? values[i] : string.Empty;
            sb.Append(value.PadRight(widths[i] + 2));
        }

        sb.AppendLine();
    }

    private static void RenderRow(StringBuilder sb, IReadOnlyList<int> widths)
    {
        for (var i = 0; i < widths.Count; i++)
        {
            sb.Append(new string('-', widths[i])).Append("  ");
        }

        sb.AppendLine();
    }

    /// <summary>
    /// One row of the logged table; every field is already formatted as text.
    /// </summary>
    private sealed record PlannedCopyItem(
        string Action,
        string EntryPath,
        string DestinationPath,
        string DestinationState,
        string Size
    );
}
