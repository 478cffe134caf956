/*
 * Extracts ZIP archives into a directory in one of two ways: straight over existing content, or by
 * building a full copy in a temporary sibling folder and swapping it in. Both public entry points
 * check their arguments and validate every entry name against rooted paths and "." or ".."
 * segments. They then log a tabular plan of what will be created or overwritten and stream the
 * entries to disk, checking again that each resolved path stays inside the target. The mirror
 * route also lists existing items the swap will remove, writes a marker file into the copy,
 * deletes the old target and moves the copy into place. It deletes the copy if any step before the
 * move fails.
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

internal static class ArchiveExtensions
{
    /// <summary>
    /// Last part of the temporary sibling folder name built by GetTempSibling.
    /// </summary>
    private const string MirroredArchiveSuffix = ".mirrored-archive";
    private static readonly IFluentLog Log = typeof(ArchiveExtensions).PrepareLogger();

    /// <summary>
    /// All entries are validated before any file is written, so one bad name aborts the run before
    /// extraction starts. Files whose entry paths match are truncated and rewritten, and files not
    /// in the archive are left in place.
    /// </summary>
    public static void UnarchiveTo(this FileInfo sourceArchive, DirectoryInfo targetDirectory)
    {
        EnsureArguments(sourceArchive, targetDirectory);

        targetDirectory.Create();

        using var archive = ZipFile.OpenRead(sourceArchive.FullName);

        var entries = GetValidatedEntries(archive);

        Log.Info(FormatPlan($@"Un-archiving ""{sourceArchive}"" into ""{targetDirectory}"" ({entries.Count} entities)...", sourceArchive, targetDirectory, PrepareExtractionPlan(targetDirectory, entries)));
            
        ExtractEntries(targetDirectory, entries);
    }

    /// <summary>
    /// Un-archives source <paramref name="sourceArchive"/> into target folder <paramref name="targetDirectory"/>
    /// The source file is not deleted after un-archiving.
    /// Returns true once the target folder has been replaced
    /// </summary>
    public static bool UnarchiveViaMirror(this FileInfo sourceArchive, DirectoryInfo targetDirectory)
    {
        EnsureArguments(sourceArchive, targetDirectory);

        // Only the parent is created, because the target path must be free when the mirror is
        // moved onto it.
        targetDirectory.Parent?.Create();

        var mirrorDirectory = GetTempSibling(targetDirectory, MirroredArchiveSuffix);

        var completed = false;
        try
        {
            using (var archive = ZipFile.OpenRead(sourceArchive.FullName))
            {
                var entries = GetValidatedEntries(archive);

                Log.Info(FormatPlan($@"Un-archiving ""{sourceArchive}"" via mirroring into ""{targetDirectory}"" ({entries.Count} entities)...", sourceArchive, targetDirectory, PrepareMirrorPlan(targetDirectory, entries)));

                // The mirror is filled completely before the target is touched, so a failed
                // extraction leaves the old target as it was.
                mirrorDirectory.Create();
                ExtractEntries(mirrorDirectory, entries);
                WriteMirrorMarker(mirrorDirectory, sourceArchive);
            }

            // The old target is deleted before the move because MoveTo fails when the destination
            // already exists. Between these two steps the target does not exist.
            if (targetDirectory.Exists)
            {
                targetDirectory.Delete(recursive: true);
            }

            mirrorDirectory.MoveTo(targetDirectory.FullName);
           
            // Set only after the move succeeds, so the finally block removes the mirror only when
            // an earlier step threw.
            completed = true;
                
            return true;
        }
        catch
        {
            throw;
        }
        finally
        {
            if (!completed)
            {
                TryDeleteDirectory(mirrorDirectory);
            }
        }
    }

    /// <summary>
    /// Reads the entries once, throws on the first unsafe name and keeps archive order.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> GetValidatedEntries(this ZipArchive archive)
    {
        var entries = new List<ZipArchiveEntry>();

        foreach (var entry in archive.Entries)
        {
            EnsureSafeEntryPath(entry.FullName);
            entries.Add(entry);
        }

        return entries;
    }

    private static IReadOnlyList<ExtractionStep> PrepareExtractionPlan(DirectoryInfo targetDirectory, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var steps = new List<ExtractionStep>();

        foreach (var entry in entries)
        {
            // Resolved without the containment check, since the path is only used for the plan
            // text.
            var destinationPath = Path.GetFullPath(Path.Combine(targetDirectory.FullName, entry.FullName));
            var destinationState = File.Exists(destinationPath)
                ? "Overwrite"
                : Directory.Exists(destinationPath)
                    ? "Update"
                    : "Create";

            // Names ending in a slash or backslash become "Create Folder". Otherwise, for example,
            // "docs/a.txt" over an existing file gives "Overwrite File" with state "Overwrite",
            // and gives "Create File" when nothing is there.
            steps.Add(new ExtractionStep((entry.FullName.EndsWith("\\", StringComparison.Ordinal) || entry.FullName.EndsWith("/", StringComparison.Ordinal)) ? "Create Folder" : (destinationState == "Create" ? "Create File" : "Overwrite File"), entry.FullName, destinationPath, destinationState, GetEntrySize(entry)));
        }

        return steps;
    }

    /// <summary>
    /// Adds to the extraction rows one "Obsolete" row for each item currently under the target,
    /// since the swap deletes the whole old folder.
    /// </summary>
    private static IReadOnlyList<ExtractionStep> PrepareMirrorPlan(DirectoryInfo targetDirectory, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var steps = PrepareExtractionPlan(targetDirectory, entries).ToList();
            
        // A missing target yields no obsolete rows.
        var existingItems = targetDirectory.Exists ? targetDirectory.GetFileSystemInfos("*", SearchOption.AllDirectories) : Array.Empty<FileSystemInfo>();

        for (var index = 0; index < existingItems.Length; index++)
        {
            var item = existingItems[index];

            // Items named like the mirror marker are left out of the obsolete rows.
            if (!IsMirrorMarker(item))
            {
                var relativePath = Path.GetRelativePath(targetDirectory.FullName, item.FullName);
                // For files, both the state and size cells carry the formatted length. Directories
                // get "-" in both.
                steps.Add(new ExtractionStep("Obsolete", relativePath, item.FullName, item is FileInfo file ? $@"{ByteSize.FromBytes(file.Length)}" : "-", item is FileInfo sizedFile ? ByteSize.FromBytes(sizedFile.Length).ToString() : "-"));
            }
        }

        return steps;
    }
        
    /// <summary>
    /// A three-line header naming the command, source and target, followed by the plan table with
    /// one five-cell row per step.
    /// </summary>
    private static string FormatPlan(string command, FileInfo sourceArchive, DirectoryInfo targetDirectory, IReadOnlyList<ExtractionStep> steps)
    {
        var builder = new StringBuilder();
            
        builder.AppendLine($@"Command: {command}");
        builder.AppendLine($@"Source file: {sourceArchive.FullName}");
        builder.AppendLine($@"Target folder: {targetDirectory.FullName}");

        return builder
               .Append(FormatTable(new[]
                {
                    "Action",
                    "Entry path",
                    "Destination state",
                    "Archive size",
                    "On-disk size"
                },
                steps.Select(step => new[] { step.Action, step.EntryPath, step.DestinationPath, step.DestinationState, step.Size })))
               .ToString();
    }
        
    /// <summary>
    /// Each entry's path is checked against the target before anything is created. A directory
    /// entry only creates its folder, and a file entry first creates its parent folder so nested
    /// files can be written even when the archive has no folder entries.
    /// </summary>
    private static void ExtractEntries(DirectoryInfo targetDirectory, IReadOnlyList<ZipArchiveEntry> entries)
    {
        foreach (var entry in entries)
        {
            var destinationPath = GetContainedDestinationPath(targetDirectory, entry.FullName);
            if (IsDirectoryEntry(entry.FullName))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            var destinationFolder = Path.GetDirectoryName(destinationPath) ?? targetDirectory.FullName;
            Directory.CreateDirectory(destinationFolder);

            using var entryStream = entry.Open();
            // FileMode.Create truncates an existing file, so a shorter entry leaves no trailing
            // old bytes.
            using var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            entryStream.CopyTo(fileStream);
        }
    }

    /// <summary>
    /// Both paths are fully resolved, so "a/../../x" under "/t" becomes "/x" and is rejected.
    /// Entries resolving exactly to the base are allowed.
    /// </summary>
    private static string GetContainedDestinationPath(DirectoryInfo targetDirectory, string entryPath)
    {
        var basePath = Path.GetFullPath(targetDirectory.FullName);
        var destinationPath = Path.GetFullPath(Path.Combine(basePath, entryPath));
        // Adding the separator stops a sibling such as "/t2" from passing the prefix test for
        // "/t".
        var basePrefix = Path.EndsInDirectorySeparator(basePath) ? basePath : basePath + Path.DirectorySeparatorChar;
        if (!destinationPath.StartsWith(basePrefix, StringComparison.Ordinal) && !string.Equals(destinationPath, basePath, StringComparison.Ordinal))
        {
            throw new InvalidDataException($@"The archive seems to contain path outside of target folder: ""{entryPath}""");
        }

        return destinationPath;
    }

    private static bool IsDirectoryEntry(string entryPath)
    {
        return entryPath.EndsWith("/", StringComparison.Ordinal) || entryPath.EndsWith("\\", StringComparison.Ordinal);
    }

    /// <summary>
    /// Zero or negative lengths show "-", like directories.
    /// </summary>
    private static string GetEntrySize(ZipArchiveEntry entry)
    {
        return IsDirectoryEntry(entry.FullName) ? "-" : entry.Length <= 0 ? "-" : ByteSize.FromBytes(entry.Length).ToString();
    }

    /// <summary>
    /// Builds a hidden-style name in the same parent from the target name and a new GUID, so the
    /// later move stays within one parent folder. A leftover folder with that name is removed
    /// first, and a directory with no parent is rejected.
    /// </summary>
    private static DirectoryInfo GetTempSibling(this DirectoryInfo directory, string suffix)
    {
        var parent = directory.Parent;
        if (parent == default)
        {
            throw new InvalidOperationException($@"Directory does not have a parent: ""{directory.FullName}""");
        }

        var parentPath = parent.FullName;
        var sibling = new DirectoryInfo(Path.Combine(parentPath, $@".{directory.Name}.{Guid.NewGuid():D}.{suffix}"));
        if (sibling.Exists)
        {
            sibling.Delete(recursive: true);
        }

        return sibling;
    }
        
    /// <summary>
    /// Checks run in a fixed order: nulls first, then that the archive exists, then that the target
    /// path is not blank.
    /// </summary>
    private static void EnsureArguments(FileInfo sourceArchive, DirectoryInfo targetDirectory)
    {
        if (sourceArchive == default)
        {
            throw new ArgumentNullException(nameof(sourceArchive));
        }

        if (targetDirectory == default)
        {
            throw new ArgumentNullException(nameof(targetDirectory));
        }

        if (!sourceArchive.Exists)
        {
            throw new FileNotFoundException("Source archive not found", sourceArchive.FullName);
        }

        if (string.IsNullOrWhiteSpace(targetDirectory.FullName))
        {
            throw new ArgumentException("Target path was empty", nameof(targetDirectory));
        }
    }
        
    private static void EnsureSafeEntryPath(string entryPath)
    {
        // Blank names skip the checks.
        if (string.IsNullOrWhiteSpace(entryPath)) return;

        if (Path.IsPathRooted(entryPath))
        {
            throw new InvalidDataException($@"The archive seems to contain invalid rooted path: ""{entryPath}""");
        }

        // Both separator styles are mapped to the platform one, and empty pieces are dropped. For
        // example, "a//b\c" splits into a, b and c, while "a/../b" yields a ".." segment and
        // throws.
        var segments = entryPath.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar)
                          .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);

        for (var index = 0; index < segments.Length; index++)
        {
            if (segments[index] == "." || segments[index] == "..")
            {
                throw new InvalidDataException($@"The archive seems to contain invalid rooted path: ""{entryPath}""");
            }
        }
    }

    /// <summary>
    /// The name comparison ignores case.
    /// </summary>
    private static bool IsMirrorMarker(FileSystemInfo item)
    {
        return string.Equals(item.Name, ".mirrored-archive", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The marker is written inside the mirror before the swap, so after the move it sits inside
    /// the target.
    /// </summary>
    private static void WriteMirrorMarker(DirectoryInfo mirrorDirectory, FileInfo sourceArchive)
    {
        var markerPath = Path.Combine(mirrorDirectory.FullName, "pmirror-archive");
        File.WriteAllText(markerPath, $"This is a temp folder used by PoeMirroring. DO NOT DELETE IT. If it remains undeleted, please delete manually.");
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Source archive: ""{sourceArchive.FullName}"", target folder: ""{markerPath}");
        }
    }
        
    /// <summary>
    /// Swallows every error, so cleanup in the finally block cannot replace the exception already
    /// being thrown.
    /// </summary>
    private static void TryDeleteDirectory(DirectoryInfo directory)
    {
        try
        {
            if (directory != default)
            {
                if (directory.Exists)
                {
                    directory.Delete(recursive: true);
                }
            }
        }
        catch
        {
        }
    }
        
    /// <summary>
    /// Each column is as wide as its longest header or cell. For example, "Action" (6) with a cell
    /// "Create Folder" (13) gives width 13, and each cell is padded to 15. Cells beyond the header
    /// count are ignored.
    /// </summary>
    static string FormatTable(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> rows)
    {
        //Figure out the longest value for each column in one pass through the data
        var headerList = headers.ToList();
        var rowList = rows.Select(row => row.ToList()).ToList();
        int[] columnWidths = new int[headerList.Count];
        for(int column = 0; column < headerList.Count; ++column)
        {
            columnWidths[column] = headerList[column].Length;
        }
        foreach(List<string> row in rowList)
        {
            // Stopping at the header count keeps extra cells from indexing past the widths array.
            for(int column = 0; column < row.Count && column < columnWidths.Length; ++column)
            {
                columnWidths[column] = Math.Max(columnWidths[column], row[column].Length);
            }
        }
        var builder = new StringBuilder();
        AppendRow(builder, headerList, columnWidths);
        AppendSeparator(builder, columnWidths);
        foreach(var row in rowList)
        {
            AppendRow(builder, row, columnWidths);
        }
        return builder.ToString();
    }
    
    /// <summary>
    /// Missing trailing cells print as blanks, so short rows still line up.
    /// </summary>
    private static void AppendRow(StringBuilder builder, IReadOnlyList<string> cells, IReadOnlyList<int> columnWidths)
    {
        for(var column = 0; column < columnWidths.Count; ++column)
        {
            var cell = column < cells.Count ? cells[column] : string.Empty;
            // A cell is padded to its column width plus two spaces of gap.
            builder.Append(cell.PadRight(columnWidths[column] + 2));
        }
        builder.AppendLine();
    }
    
    private static void AppendSeparator(StringBuilder builder, IReadOnlyList<int> columnWidths)
    {
        for(var column = 0; column < columnWidths.Count; ++column)
        {
            // The dashes match the column width, and the two spaces match the gap used in
            // AppendRow.
            builder.Append(new string('-', columnWidths[column])).Append("  ");
        }
        builder.AppendLine();
    }

    /// <summary>
    /// One plan row. The fields appear in the same order as the table cells built by FormatPlan.
    /// </summary>
    private sealed record ExtractionStep(string Action, string EntryPath, string DestinationPath, string DestinationState, string Size);
}
