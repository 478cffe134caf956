/*
 * Unpacks a zip archive into a directory and logs a table of what the extraction will do to each
 * path. ExtractTo writes entries straight into the target and leaves existing files the archive
 * does not name. TryExtract unpacks into a scratch sibling directory first, writes a marker file,
 * moves the old target aside, moves the scratch directory into its place and then deletes the old
 * content. Both paths check every entry name with GetEntriesChecked before anything is written, so
 * a rooted or ".." entry aborts the call. The planning helpers only feed the log report and never
 * change the file system.
 */
using System.IO.Compression;
using System.Text;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class ArchiveExtractor
{
    private static readonly IFluentLog Log = typeof(ArchiveExtractor).PrepareLogger();
    /// <summary>
    /// Name of the file that TryExtract writes into each directory it replaces. GetDiffToArchive
    /// leaves any item with this name, at any depth and in any letter case, out of the DELETE rows.
    /// </summary>
    private const string ArchiveMarkerFileName = ".mirrored-archive";

    /// <summary>
    /// Merges into the target: existing files the archive names are overwritten, and everything
    /// else stays. The diff is used only for the log.
    /// </summary>
    public static void ExtractTo(this FileInfo archive, DirectoryInfo targetDirectory)
    {
        archive.ValidateArguments(targetDirectory);

        targetDirectory.Create();
        // The archive stays open until the method returns, because ExtractEntries opens each
        // entry's stream from it.
        using var source = ZipFile.OpenRead(archive.FullName);
        // All entries are validated before the first write, so one bad path leaves the target
        // exactly as it was.
        var entries = source.GetEntriesChecked();
        // Uses the plain entry diff rather than GetDiffToArchive, because this path deletes
        // nothing.
        var diff = targetDirectory.ComputeArchiveEntryDiff(entries);
        
        Log.Info(FormatReport("Extracting zip archive:", archive, targetDirectory, diff));

        targetDirectory.ExtractEntries(entries);
    }

    public static bool TryExtract(this FileInfo archive, DirectoryInfo targetDirectory)
    {
        // Stays false only if an exception leaves the method. A normal return always yields true.
        var replaced = false;
        
        archive.ValidateArguments(targetDirectory);

        // The parent must exist for the scratch siblings that GetTempScratchDirectory places
        // beside the target, and for the final moves into it.
        var targetParent = targetDirectory.Parent;
        if (targetParent != null)
        {
            targetParent.Create();
        }

        // Example: for a target of /data/site this is /data/.site.<32 hex digits>.replace-content,
        // so the later moves stay inside one parent directory.
        var tempDirectory = targetDirectory.GetTempScratchDirectory("replace-content");

        var keepTempDirectory = false;

        try
        {
            // The block closes the archive before any directory is moved.
            using (var source = ZipFile.OpenRead(archive.FullName))
            {
                var entries = source.GetEntriesChecked();
                // Unlike ExtractTo, the plan also lists every existing item as DELETE, because the
                // whole target is swapped out.
                var diff = targetDirectory.GetDiffToArchive(entries);
                
                Log.Info(FormatReport("Trying to replace with zip archive:", archive, targetDirectory, diff));
                tempDirectory.Create();
                tempDirectory.ExtractEntries(entries);
                // The marker is written after the entries, so it overwrites any archive entry with
                // the same name at the top level.
                tempDirectory.WriteArchiveMarker(archive);
            }

            // The old content is moved aside only after the whole archive has unpacked into the
            // scratch folder, so a corrupt or rejected archive leaves the target untouched.
            // Between this rename and the move below, neither version exists at the target path.
            DirectoryInfo? backupDirectory = null;
            if (targetDirectory.Exists)
            {
                // The backup gets its own unique name beside the target and is renamed back if the
                // swap fails.
                backupDirectory = targetDirectory.GetTempScratchDirectory("previous-content");
                Directory.Move(targetDirectory.FullName, backupDirectory.FullName);
            }

            try
            {
                // On success MoveTo repoints tempDirectory at the target path. From then on,
                // deleting tempDirectory would delete the new content.
                tempDirectory.MoveTo(targetDirectory.FullName);
            }
            catch
            {
                // Puts the old content back under the target path before rethrowing, so the caller
                // still has the previous version.
                if (backupDirectory != null)
                {
                    Directory.Move(backupDirectory.FullName, targetDirectory.FullName);
                }

                throw;
            }
            // Set because tempDirectory now refers to the live target, which the finally block
            // must not delete.
            keepTempDirectory = true;
            replaced = true;
            if (backupDirectory != null)
            {
                // Refresh clears the Exists value cached before the move, so
                // DeleteDirectorySilently sees the directory's current state.
                backupDirectory.Refresh();
                DeleteDirectorySilently(backupDirectory);
            }
        }
        finally
        {
            // Runs when extraction, the marker write or the swap failed. The partial scratch
            // content is removed, and any removal error is swallowed.
            if (!keepTempDirectory)
            {
                DeleteDirectorySilently(tempDirectory);
            }
        }

        return replaced;
    }

    /// <summary>
    /// Copies the entries into a list and checks every name. The first bad name throws
    /// InvalidDataException before the caller writes anything.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> GetEntriesChecked(this ZipArchive source)
    {
        var result = new List<ZipArchiveEntry>();
        foreach (var entry in source.Entries)
        {
            entry.FullName.ValidateArchiveEntryPath();
            result.Add(entry);
        }

        return result;
    }

    /// <summary>
    /// Builds one plan row per entry. Example: for "docs/" the action is "CREATE DIR (archive
    /// marker)"; for "a.txt" with an existing file at the destination, the action is "OVERWRITE"
    /// and the state is "FILE". A path with nothing on disk gives "CREATE FILE / DIR" and "n/a".
    /// </summary>
    private static IReadOnlyList<ExtractionPlanItem> ComputeArchiveEntryDiff(this DirectoryInfo lhs, IReadOnlyList<ZipArchiveEntry> rhs)
    {
        var result = new List<ExtractionPlanItem>();
        foreach (var entry in rhs)
        {
            var fullPath = Path.GetFullPath(Path.Combine(lhs.FullName, entry.FullName));
            var destinationState = File.Exists(fullPath) 
                ? "FILE"
                : Directory.Exists(fullPath)
                    ? "DIRECTORY"
                    : "n/a";

            result.Add(new ExtractionPlanItem(
                Action: entry.FullName.IsArchiveDirectoryMarker()
                    ? "CREATE DIR (archive marker)"
                    : destinationState == "n/a"
                        ? "CREATE FILE / DIR"
                        : "OVERWRITE",
                EntryPath: entry.FullName,
                DestinationPath: fullPath,
                DestinationState: destinationState,
                Size: entry.GetArchiveEntrySize()));
        }

        return result;
    }

    private static IReadOnlyList<ExtractionPlanItem> GetDiffToArchive(this DirectoryInfo targetDirectory, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var result = targetDirectory.ComputeArchiveEntryDiff(entries).ToList();
        // A missing target yields no DELETE rows. Otherwise every file and subdirectory is listed
        // recursively, including items the archive also overwrites.
        var destinationEntries = targetDirectory.Exists
            ? targetDirectory.GetFileSystemInfos("*", SearchOption.AllDirectories)
            : Array.Empty<FileSystemInfo>();
        
        for (var index = 0; index < destinationEntries.Length; index++)
        {
            var destinationEntry = destinationEntries[index];
            if(destinationEntry.IsArchiveMarkerFile())
            {
                continue;
            }
            var relativePath = Path.GetRelativePath(targetDirectory.FullName, destinationEntry.FullName);
            result.Add(new ExtractionPlanItem(
                Action: "DELETE",
                EntryPath: relativePath,
                DestinationPath: destinationEntry.FullName,
                DestinationState: destinationEntry is FileInfo fileInfo
                    ? $"FILE ({ByteSizeLib.ByteSize.FromBytes(fileInfo.Length)})"
                    : "CONTENT",
                Size: destinationEntry is FileInfo file
                    ? ByteSizeLib.ByteSize.FromBytes(file.Length).ToString()
                    : "" ));
        }
        return result;
    }

    /// <summary>
    /// Puts the archive path and the target path above a padded text table with one row per plan
    /// item.
    /// </summary>
    private static string FormatReport(string message, FileInfo archive, DirectoryInfo targetDirectory, IReadOnlyList<ExtractionPlanItem> diff)
    {
        var header = $"{message}{Environment.NewLine}Archive: {archive.FullName}\nTarget: {targetDirectory.FullName}\n";
        var columns = new[]
        {
            nameof(ExtractionPlanItem.Action),
            nameof(ExtractionPlanItem.EntryPath),
            nameof(ExtractionPlanItem.DestinationPath),
            nameof(ExtractionPlanItem.DestinationState),
            nameof(ExtractionPlanItem.Size)
        };
        return header + PrintTable(columns, diff.Select(x => new[] { x.Action, x.EntryPath, x.DestinationPath, x.DestinationState, x.Size }));
    }

    private static void ExtractEntries(this DirectoryInfo targetDirectory, IReadOnlyList<ZipArchiveEntry> entries)
    {
        foreach (var entry in entries)
        {
            // Entry names were validated earlier, so combining them with the target path stays
            // inside the target.
            var destinationPath = Path.GetFullPath(Path.Combine(targetDirectory.FullName, entry.FullName));
            if (entry.FullName.IsArchiveDirectoryMarker())
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            // GetDirectoryName returns null only for a root path, and the fallback then creates
            // the target itself.
            var destinationDirectory = Path.GetDirectoryName(destinationPath) ?? targetDirectory.FullName;
            Directory.CreateDirectory(destinationDirectory);
            using var entryStream = entry.Open();
            // FileMode.Create truncates an existing file. If two entries share a path, the later
            // one wins.
            using var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            entryStream.CopyTo(fileStream);
        }
    }

    /// <summary>
    /// Zip directory entries end in a separator. Both "/" and "\" are accepted, so "img/" and
    /// "img\" both count as directories.
    /// </summary>
    private static bool IsArchiveDirectoryMarker(this string entryPath)
    {
        return entryPath.EndsWith("/", StringComparison.Ordinal) || entryPath.EndsWith("\\", StringComparison.Ordinal);
    }

    private static string GetArchiveEntrySize(this ZipArchiveEntry entry)
    {
        if (entry.FullName.IsArchiveDirectoryMarker())
        {
            return "-";
        }

        // Zero-length files also show "-" in the report, the same as directories.
        if (entry.Length <= 0)
        {
            return "-";
        }

        return ByteSizeLib.ByteSize.FromBytes(entry.Length).ToString();
    }

    private static DirectoryInfo GetTempScratchDirectory(this DirectoryInfo directory, string suffix)
    {
        var parent = directory.Parent;
        if (parent == null)
        {
            throw new InvalidOperationException("Directory " + directory.FullName + " has no parent directory");
        }

        // The leading dot and a fresh GUID in "N" format give a name that sits beside the target
        // and is unlikely to collide. The delete below only matters if it does.
        var tempDirectory = new DirectoryInfo(Path.Combine(parent.FullName, $".{directory.Name}.{Guid.NewGuid():N}.{suffix}"));
        if (tempDirectory.Exists)
        {
            tempDirectory.Delete(true);
        }

        return tempDirectory;
    }

    private static void ValidateArguments(this FileInfo archive, DirectoryInfo targetDirectory)
    {
        if (archive == null)
        {
            throw new ArgumentNullException(nameof(archive));
        }

        if (targetDirectory == null)
        {
            throw new ArgumentNullException(nameof(targetDirectory));
        }

        if (!archive.Exists)
        {
            throw new FileNotFoundException("Archive not found", archive.FullName);
        }

        if (string.IsNullOrWhiteSpace(targetDirectory.FullName))
        {
            throw new ArgumentException("Target directory path must be specified", nameof(targetDirectory));
        }
    }

    /// <summary>
    /// Blank names pass unchecked. Rooted names, and names with a ".." segment after both
    /// separators are normalised, are rejected. Example: "a/../b" splits into a, .., b and throws,
    /// while "a..b/c" passes.
    /// </summary>
    private static void ValidateArchiveEntryPath(this string entryPath)
    {
        if (string.IsNullOrWhiteSpace(entryPath))
        {
            return;
        }

        if (Path.IsPathRooted(entryPath))
        {
            throw new InvalidDataException("Archive entry '" + entryPath + "' has a rooted path");
        }

        var segments = entryPath
            .Replace('/', Path.DirectorySeparatorChar)
            .Replace('\\', Path.DirectorySeparatorChar)
            .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
        foreach (var segment in segments)
        {
            if (segment == "..")
            {
                throw new InvalidDataException("Archive entry '" + entryPath + "' points outside of the target directory");
            }
        }
    }

    private static bool IsArchiveMarkerFile(this FileSystemInfo fileSystemInfo)
    {
        return string.Equals(fileSystemInfo.Name, ArchiveMarkerFileName, StringComparison.OrdinalIgnoreCase);
    }

    private static void WriteArchiveMarker(this DirectoryInfo directory, FileInfo archive)
    {
        var markerPath = Path.Combine(directory.FullName, ArchiveMarkerFileName);
        File.WriteAllText(markerPath, "Extracted from archive");
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Extracted archive " + archive.FullName + ", marker written to " + markerPath);
        }
    }

    /// <summary>
    /// Cleanup must not hide the outcome of the swap, so every exception here is discarded.
    /// </summary>
    private static void DeleteDirectorySilently(DirectoryInfo directory)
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
    /// Each column's width is the longest of its header and its cells. Example: the header "Size"
    /// (4) and a cell "1.2 KB" (6) give a width of 6. Cells beyond the header count do not affect
    /// the widths.
    /// </summary>
    private static string PrintTable(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> rows)
    {
        var columns = headers.ToList();
        var table = rows.Select(x => x.ToList()).ToList();
        var widths = new int[columns.Count];
        for (var index = 0; index < columns.Count; index++)
        {
            widths[index] = columns[index].Length;
        }

        foreach (var row in table)
        {
            for (var index = 0; index < row.Count && index < widths.Length; index++)
            {
                widths[index] = Math.Max(widths[index], row[index].Length);
            }
        }

        var builder = new StringBuilder();
        builder.AppendRow(columns, widths);
        builder.AppendSeparator(widths);
        foreach (var row in table)
        {
            builder.AppendRow(row, widths);
        }

        return builder.ToString();
    }

    private static void AppendRow(this StringBuilder builder, IReadOnlyList<string> values, IReadOnlyList<int> widths)
    {
        for (var index = 0; index < widths.Count; index++)
        {
            var value = index < values.Count ? values[index] : string.Empty;
            // Pads each cell to its width plus two, which leaves a two-space gap between columns.
            // Missing cells print as blanks.
            builder.Append(value.PadRight(widths[index] + 2));
        }

        builder.AppendLine();
    }

    private static void AppendSeparator(this StringBuilder builder, IReadOnlyList<int> widths)
    {
        for (var index = 0; index < widths.Count; index++)
        {
            // Dashes span the column width, and the two trailing spaces match the padding
            // AppendRow adds.
            builder.Append(new string('-', widths[index])).Append("  ");
        }

        builder.AppendLine();
    }

    /// <summary>
    /// Every field is preformatted text, ready to drop into PrintTable rows.
    /// </summary>
    private sealed record ExtractionPlanItem(string Action, string EntryPath, string DestinationPath, string DestinationState, string Size);
}
