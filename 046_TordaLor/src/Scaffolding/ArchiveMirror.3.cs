/*
 * Extracts a zip archive into a directory, either straight into place or through a mirrored
 * restore that builds the full tree beside the target and then swaps it in. Both public paths
 * first check the request, then read and validate every entry name before writing anything. Each
 * path then logs a plan table of what will be written, and for mirrored restores what will be
 * removed. Mirrored restores write a marker file into the new tree, and that marker is left out of
 * later delete plans. Plan rows flow through BuildPreview into RenderAsciiTable, which sizes each
 * column to its widest cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ByteSizeLib;
using log4net;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class ArchiveMirror
{
    /// <summary>
    /// Shared logger for every plan and marker message from this class.
    /// </summary>
    private static readonly IFluentLog Log = typeof(ArchiveMirror).PrepareLogger();
    /// <summary>
    /// Name of the marker file written at the root of each mirrored restore; it is matched
    /// case-insensitively by name alone.
    /// </summary>
    private const string ArchiveMarkerFileName = ".mirrored-archive";

    /// <summary>
    /// Extracts in place: files with the same path are overwritten and other existing content is
    /// left alone. No marker is written.
    /// </summary>
    public static void ExtractArchive(this FileInfo archiveFile, DirectoryInfo destinationDirectory)
    {
        EnsureValidRootArchiveRequest(archiveFile, destinationDirectory);
        destinationDirectory.Create();

        using var archive = ZipFile.OpenRead(archiveFile.FullName);
        // Every entry name is validated before the first file is written, so a bad entry fails the
        // call with nothing extracted.
        var entries = GetValidatedEntries(archive);

        Log.Info(BuildPreview($"Root extraction plan for [{archiveFile.FullName}] -> [{destinationDirectory.FullName}]", archiveFile, destinationDirectory, BuildPlannedOperations(destinationDirectory, entries)));

        ExtractEntries(destinationDirectory, entries);
    }

    /// <summary>
    /// Either returns true once the new tree is in place or throws. In both cases the staged
    /// directory is cleaned up unless it became the destination.
    /// </summary>
    public static bool TryExtractArchive(this FileInfo archiveFile, DirectoryInfo destinationDirectory)
    {
        EnsureValidRootArchiveRequest(archiveFile, destinationDirectory);

        var destinationParent = destinationDirectory.Parent;
        // The parent must exist because the staging directory is created beside the destination,
        // inside the same parent.
        destinationParent?.Create();

        // Staging in the same parent keeps the later MoveTo on one volume, which Directory moves
        // require.
        var stagedDirectory = CreateSiblingDirectory(destinationDirectory, ".mirrored-restore");
        var success = false;
        var deployed = false;
        try
        {
            // The using block closes the archive before the old destination is deleted and the
            // staged tree is moved.
            using (var archive = ZipFile.OpenRead(archiveFile.FullName))
            {
                var entries = GetValidatedEntries(archive);
                Log.Info(BuildPreview($"Mirrored restore plan for [{archiveFile.FullName}] -> [{destinationDirectory.FullName}]", archiveFile, destinationDirectory, BuildMirroredPlannedOperations(destinationDirectory, entries)));

                stagedDirectory.Create();
                ExtractEntries(stagedDirectory, entries);
                CreateExtractionMarker(stagedDirectory, archiveFile);
            }

            // MoveTo fails when the target exists, so the old tree is removed first. Nothing
            // restores it if the move then fails.
            if (destinationDirectory.Exists)
                destinationDirectory.Delete(recursive: true);

            stagedDirectory.MoveTo(destinationDirectory.FullName);
            // Setting deployed after the move stops the finally block from deleting what is now
            // the destination.
            deployed = true;
            success = true;
            return success;
        }
        finally
        {
            if (!deployed)
                TryDeleteDirectory(stagedDirectory);
        }
    }

    /// <summary>
    /// Copies the entries into a list so later passes can iterate them without rereading the
    /// archive. Any invalid name throws from here.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> GetValidatedEntries(ZipArchive archive)
    {
        var entries = new List<ZipArchiveEntry>();
        foreach (var entry in archive.Entries)
        {
            ValidateEntryPath(entry.FullName);
            entries.Add(entry);
        }

        return entries;
    }

    /// <summary>
    /// One row per entry. A name ending in a slash or backslash gives ensure-directory; otherwise
    /// missing gives create and an existing file or directory gives replace-file. For example,
    /// bin/app.dll with no file on disk becomes create.
    /// </summary>
    private static IReadOnlyList<PlanItem> BuildPlannedOperations(DirectoryInfo destinationDirectory, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var plannedOperations = new List<PlanItem>();
        foreach (var entry in entries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destinationDirectory.FullName, entry.FullName));
            var destinationState = File.Exists(destinationPath)
                ? "existing-file"
                : Directory.Exists(destinationPath)
                    ? "existing-directory"
                    : "missing";
            var action = (entry.FullName.EndsWith("/", StringComparison.Ordinal) || entry.FullName.EndsWith(@"\", StringComparison.Ordinal))
                ? "ensure-directory"
                : destinationState == "missing"
                    ? "create"
                    : "replace-file";
            plannedOperations.Add(new PlanItem(action, entry.FullName, destinationPath, destinationState, BuildEntrySizeLabel(entry)));
        }

        return plannedOperations;
    }

    /// <summary>
    /// Adds a delete row for every existing file and directory under the destination at any depth,
    /// except items named like the marker. Rows for paths the archive also writes stay in the list.
    /// </summary>
    private static IReadOnlyList<PlanItem> BuildMirroredPlannedOperations(DirectoryInfo destinationDirectory, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var plannedOperations = BuildPlannedOperations(destinationDirectory, entries).ToList();
        var existingFileSystemEntries = destinationDirectory.Exists
            ? destinationDirectory.GetFileSystemInfos("*", SearchOption.AllDirectories)
            : Array.Empty<FileSystemInfo>();

        for (var index = 0; index < existingFileSystemEntries.Length; index++)
        {
            var fileSystemEntry = existingFileSystemEntries[index];
            if (IsArchiveMarker(fileSystemEntry))
                continue;

            // The relative path fills the Entry column so delete rows line up with archive-entry
            // rows.
            var relativePath = Path.GetRelativePath(destinationDirectory.FullName, fileSystemEntry.FullName);
            var destinationState = fileSystemEntry is FileInfo existingFile
                ? $"existing-file ({ByteSize.FromBytes(existingFile.Length)})"
                : "existing-directory";
            var size = fileSystemEntry is FileInfo fileInfo
                ? ByteSize.FromBytes(fileInfo.Length).ToString()
                : "<dir>";
            plannedOperations.Add(new PlanItem(
                "delete",
                relativePath,
                fileSystemEntry.FullName,
                destinationState,
                size));
        }

        return plannedOperations;
    }

    /// <summary>
    /// Builds a title line, the archive and target paths, then the table. Each row's five values
    /// follow the header order.
    /// </summary>
    private static string BuildPreview(string title, FileInfo archiveFile, DirectoryInfo targetPath, IReadOnlyList<PlanItem> plannedOperations)
    {
        var rows = plannedOperations.Select(x => new[]
        {
            x.Action,
            x.EntryPath,
            x.DestinationPath,
            x.DestinationState,
            x.Size
        }).ToList();

        return $"{title}{Environment.NewLine}" +
               $"Archive: {archiveFile.FullName}{Environment.NewLine}" +
               $"Target: {targetPath.FullName}{Environment.NewLine}" +
               RenderAsciiTable(new[] { "Action", "Entry", "Destination", "DestState", "Size" }, rows);
    }

    /// <summary>
    /// Path.GetFullPath normalizes the combined path. Because validation has already rejected
    /// rooted names and .. segments, the path stays under the destination.
    /// </summary>
    private static void ExtractEntries(DirectoryInfo destinationDirectory, IReadOnlyList<ZipArchiveEntry> entries)
    {
        foreach (var entry in entries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destinationDirectory.FullName, entry.FullName));
            if (IsDirectoryEntryName(entry.FullName))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            // Archives may omit directory entries, so each file's parent directory is created
            // before it is written.
            Directory.CreateDirectory(Path.GetDirectoryName(destinationPath) ?? destinationDirectory.FullName);

            using var sourceStream = entry.Open();
            // FileMode.Create truncates an existing file at that path before the copy.
            using var destinationStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            sourceStream.CopyTo(destinationStream);
        }
    }

    private static bool IsDirectoryEntryName(string entryName)
    {
        return entryName.EndsWith("/", StringComparison.Ordinal) ||
               entryName.EndsWith(@"\", StringComparison.Ordinal);
    }

    /// <summary>
    /// Directory names and zero-length file entries are both labelled &lt;dir&gt;. Any other length
    /// is shown as a ByteSize string.
    /// </summary>
    private static string BuildEntrySizeLabel(ZipArchiveEntry entry)
    {
        if (IsDirectoryEntryName(entry.FullName))
            return "<dir>";

        return entry.Length > 0
            ? ByteSize.FromBytes(entry.Length).ToString()
            : "<dir>";
    }

    /// <summary>
    /// The name joins a leading dot, the destination name, a 32-hex-digit GUID and the suffix. The
    /// fresh GUID keeps repeated runs from colliding.
    /// </summary>
    private static DirectoryInfo CreateSiblingDirectory(DirectoryInfo destinationDirectory, string suffix)
    {
        var parentDirectory = destinationDirectory.Parent;
        if (parentDirectory == null)
            throw new InvalidOperationException($"Directory [{destinationDirectory.FullName}] does not have a parent directory");

        var parentPath = parentDirectory.FullName;
        var scratchDirectory = new DirectoryInfo(Path.Combine(parentPath, $".{destinationDirectory.Name}.{Guid.NewGuid():N}.{suffix}"));
        if (scratchDirectory.Exists)
            scratchDirectory.Delete(true);

        return scratchDirectory;
    }

    /// <summary>
    /// Runs before any directory is created, so a missing archive or null argument changes nothing
    /// on disk.
    /// </summary>
    private static void EnsureValidRootArchiveRequest(FileInfo archiveFile, DirectoryInfo destinationDirectory)
    {
        ArgumentNullException.ThrowIfNull(archiveFile);
        ArgumentNullException.ThrowIfNull(destinationDirectory);
        if (!archiveFile.Exists)
            throw new FileNotFoundException("Archive file does not exist", archiveFile.FullName);
        if (string.IsNullOrWhiteSpace(destinationDirectory.FullName))
            throw new ArgumentException("Destination directory path is empty", nameof(destinationDirectory));
    }

    /// <summary>
    /// Empty or whitespace names pass. Rooted names and any segment equal to .. throw. For example,
    /// a/../b throws, while a/b/ and a/..b pass.
    /// </summary>
    private static void ValidateEntryPath(string entryName)
    {
        if (string.IsNullOrWhiteSpace(entryName))
            return;
        if (Path.IsPathRooted(entryName))
        {
            throw new InvalidDataException($"Archive entry [{entryName}] uses an absolute path");
        }

        // Both separator styles are normalized first so a..\b and a/../b are split the same way.
        var segments = entryName
            .Replace('/', Path.DirectorySeparatorChar)
            .Replace('\\', Path.DirectorySeparatorChar)
            .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);

        for (var index = 0; index < segments.Length; index++)
        {
            if (segments[index] == "..")
                throw new InvalidDataException($"Archive entry [{entryName}] contains a parent-directory segment");
        }
    }

    private static bool IsArchiveMarker(FileSystemInfo fileSystemEntry)
    {
        return string.Equals(fileSystemEntry.Name, ArchiveMarkerFileName, StringComparison.OrdinalIgnoreCase);
    }

    private static void CreateExtractionMarker(DirectoryInfo destinationDirectory, FileInfo archiveFile)
    {
        var markerPath = Path.Combine(destinationDirectory.FullName, ArchiveMarkerFileName);
        File.WriteAllText(markerPath, "tracker-feedback runtime artifact marker");
        if (Log.IsDebugEnabled)
            Log.Debug($"Created extraction marker for [{archiveFile.FullName}] -> [{markerPath}]");
    }

    /// <summary>
    /// Swallows every exception so cleanup in a finally block cannot replace the exception already
    /// propagating.
    /// </summary>
    private static void TryDeleteDirectory(DirectoryInfo? directory)
    {
        try
        {
            if (directory?.Exists == true)
                directory.Delete(recursive: true);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Each column is as wide as its longest header or cell. For example, header Size (4) and cell
    /// 12 KB (5) give width 5, padded to 7 characters. Cells beyond the header count are ignored.
    /// </summary>
    private static string RenderAsciiTable(IEnumerable<string> columns, IEnumerable<IEnumerable<string>> rows)
    {
        var headers = columns.ToList();
        var allRows = rows.Select(x => x.ToList()).ToList();

        var widths = new int[headers.Count];
        for (var index = 0; index < headers.Count; index++)
        {
            widths[index] = headers[index].Length;
        }

        foreach (var row in allRows)
        {
            for (var index = 0; index < row.Count && index < widths.Length; index++)
            {
                widths[index] = Math.Max(widths[index], row[index].Length);
            }
        }

        var builder = new StringBuilder();
        AppendRow(builder, headers, widths);
        AppendDivider(builder, widths);
        foreach (var row in allRows)
        {
            AppendRow(builder, row, widths);
        }

        return builder.ToString();
    }

    private static void AppendRow(StringBuilder builder, IReadOnlyList<string> values, IReadOnlyList<int> widths)
    {
        for (var index = 0; index < widths.Count; index++)
        {
            // Rows shorter than the header get blank cells so columns stay aligned.
            var value = index < values.Count ? values[index] : string.Empty;
            builder.Append(value.PadRight(widths[index] + 2));
        }

        builder.AppendLine();
    }

    private static void AppendDivider(StringBuilder builder, IReadOnlyList<int> widths)
    {
        for (var index = 0; index < widths.Count; index++)
        {
            // The two trailing spaces match the padding added in AppendRow.
            builder.Append(new string('-', widths[index])).Append("  ");
        }

        builder.AppendLine();
    }

    /// <summary>
    /// One plan row. The field order matches the table columns built in BuildPreview.
    /// </summary>
    private sealed record PlanItem(
        string Action,
        string EntryPath,
        string DestinationPath,
        string DestinationState,
        string Size);
}
