/*
 * Extracts a zip archive into a folder and logs a table of what each entry will do there.
 * ExtractTo writes entries straight into the destination, overwriting files with the same path and
 * leaving other files alone. ExtractAndReplace first extracts into a sibling staging folder and
 * drops a marker file there. It then swaps the staging folder in for the existing one and deletes
 * the old contents. Both paths check every entry name before anything is written, log the plan
 * built from the current disk state, and only then extract.
 */
using System.Text;
using TordaLor.Logging;
using System.IO.Compression;

namespace TordaLor.Scaffolding;

internal static class MirroredArchive
{
    private const string MarkerFileName = ".mirrored-archive";

    private static readonly IFluentLog Log = TypeExtensions.PrepareLogger(typeof(MirroredArchive), null);

    /// <summary>
    /// Entry names are checked when the archive is read, so an archive with a bad name throws
    /// before any file is written. The destination folder itself is still created first.
    /// </summary>
    public static void ExtractTo(FileInfo archive, DirectoryInfo destination)
    {
        ValidateArguments(archive, destination);
        destination.Create();
        using var zip = ZipFile.OpenRead(archive.FullName);
        var entries = ReadEntries(zip);
        // The plan is built before extraction, so its State column shows what was on disk
        // beforehand.
        Log.Info(FormatPlan("Extracted {Archive} -> {Destination} ({Count} entrie(s))", archive, destination, BuildPlan(destination, entries)));
        ExtractEntries(destination, entries);
    }

    /// <summary>
    /// Returns true when the swap finishes; every failure comes out as an exception instead. The
    /// parent is created because the staging and backup folders are siblings of the destination.
    /// </summary>
    public static bool ExtractAndReplace(FileInfo archive, DirectoryInfo destination)
    {
        ValidateArguments(archive, destination);
        destination.Parent?.Create();
        var staging = CreateStagingDirectory(destination, ".incoming");
        // Set only once the staging folder has become the destination, so the finally block knows
        // whether staging still needs cleanup.
        var succeeded = false;
        try
        {
            using (var zip = ZipFile.OpenRead(archive.FullName))
            {
                var entries = ReadEntries(zip);
                Log.Info(FormatPlan("Extracted {Archive} -> {Destination} ({Count} entrie(s))", archive, destination, BuildReplacementPlan(destination, entries)));
                staging.Create();
                ExtractEntries(staging, entries);
                PlaceMarker(staging, archive);
            }

            // The old folder is moved aside only after the staged copy is complete, so a failed
            // extraction leaves the destination untouched; between this rename and the move,
            // neither folder exists at the destination path.
            string previous = null;
            if (destination.Exists)
            {
                previous = CreateStagingDirectory(destination, ".previous").FullName;
                Directory.Move(destination.FullName, previous);
            }

            // Staging is a sibling under the same parent, so this is a rename on the same volume
            // rather than a copy; if it fails, the old folder is moved back.
            try
            {
                staging.MoveTo(destination.FullName);
            }
            catch
            {
                if (previous != null)
                {
                    Directory.Move(previous, destination.FullName);
                }

                throw;
            }

            // After a successful move the staging path no longer exists, so the finally block
            // skips it. A backup folder that cannot be deleted is left behind without an error.
            succeeded = true;
            DeleteQuietly(previous == null ? null : new DirectoryInfo(previous));
            return true;
        }
        finally
        {
            if (!succeeded)
            {
                DeleteQuietly(staging);
            }
        }
    }

    /// <summary>
    /// Copies the entries into a list so the plan and the extraction go over the same entries, each
    /// checked once.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> ReadEntries(ZipArchive zip)
    {
        var entries = new List<ZipArchiveEntry>();
        foreach (var entry in zip.Entries)
        {
            ValidateEntryName(entry.FullName);
            entries.Add(entry);
        }

        return entries;
    }

    /// <summary>
    /// Each row's action comes from the entry name and the disk. Names ending in the marker name or
    /// ".recycle_bin" are "merge", paths with nothing on disk are "create", and everything else is
    /// "overwrite". For example, "a/b.txt" with no file at dest/a/b.txt becomes "create" with state
    /// "missing".
    /// </summary>
    private static IReadOnlyList<ExtractionPlanItem> BuildPlan(DirectoryInfo destination, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var plan = new List<ExtractionPlanItem>();
        foreach (var entry in entries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destination.FullName, entry.FullName));
            var state = File.Exists(destinationPath) ? "file" :
                Directory.Exists(destinationPath) ? "directory" :
                "missing";
            plan.Add(new ExtractionPlanItem(entry.FullName.EndsWith(".mirrored-archive", StringComparison.Ordinal) || entry.FullName.EndsWith(".recycle_bin", StringComparison.Ordinal) ? "merge" : state == "missing" ? "create" : "overwrite", entry.FullName, destinationPath, state, FormatEntrySize(entry)));
        }

        return plan;
    }

    /// <summary>
    /// Because the whole folder is replaced, every existing file and folder below the destination
    /// gets a "delete" row, except items named like the marker. Files show their size in the State
    /// column, and folders show "empty".
    /// </summary>
    private static IReadOnlyList<ExtractionPlanItem> BuildReplacementPlan(DirectoryInfo destination, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var plan = BuildPlan(destination, entries).ToList();
        var existing = destination.Exists ? destination.GetFileSystemInfos("*", SearchOption.AllDirectories) : [];
        for (var index = 0; index < existing.Length; index++)
        {
            var item = existing[index];
            if (IsMarker(item))
            {
                continue;
            }

            var relativePath = Path.GetRelativePath(destination.FullName, item.FullName);
            plan.Add(new ExtractionPlanItem("delete", relativePath, item.FullName, item is FileInfo stateFile ? $"{ByteSizeLib.ByteSize.FromBytes(stateFile.Length)} remaining" : "empty", item is FileInfo sizeFile ? ByteSizeLib.ByteSize.FromBytes(sizeFile.Length).ToString() : "empty"));
        }

        return plan;
    }

    /// <summary>
    /// Writes one heading line with the message and both full paths, followed by the plan table.
    /// Adding the builder to a string calls its ToString.
    /// </summary>
    private static string FormatPlan(string message, FileInfo archive, DirectoryInfo destination, IReadOnlyList<ExtractionPlanItem> plan)
    {
        var builder = new StringBuilder();
        builder.Append("[[hazmat]]: ");
        builder.Append(message);
        builder.Append(": ");
        builder.Append(archive.FullName);
        builder.Append(" -> ");
        builder.Append(destination.FullName);
        builder.AppendLine();
        return builder + FormatTable(["Action", "Entry", "Destination", "State", "Size"], plan.Select(item => new[]
        {
            item.Action,
            item.EntryPath,
            item.DestinationPath,
            item.DestinationState,
            item.Size
        }));
    }

    /// <summary>
    /// A trailing separator is added to the root so the prefix check can't be fooled by a sibling
    /// with a longer name. With root "C:\dest\", an entry that resolves to "C:\dest2\x" does not
    /// start with the root and is rejected.
    /// </summary>
    private static void ExtractEntries(DirectoryInfo destination, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var rootPath = Path.GetFullPath(destination.FullName);
        if (!Path.EndsInDirectorySeparator(rootPath))
        {
            rootPath += Path.DirectorySeparatorChar;
        }

        foreach (var entry in entries)
        {
            // GetFullPath resolves ".." segments before the containment check. For example,
            // "a/../../x" resolves to the parent of the destination and throws.
            var destinationPath = Path.GetFullPath(Path.Combine(destination.FullName, entry.FullName));
            if (!destinationPath.StartsWith(rootPath, StringComparison.Ordinal))
            {
                throw new InvalidDataException("Zip entry '" + entry.FullName + "' points outside of the target folder.");
            }

            if (IsDirectoryEntry(entry.FullName))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            // Parent folders are created for every file, because archives do not have to contain
            // separate directory entries.
            var directoryPath = Path.GetDirectoryName(destinationPath) ?? destination.FullName;
            Directory.CreateDirectory(directoryPath);
            using var source = entry.Open();
            // FileMode.Create truncates an existing file, which is how "overwrite" rows take
            // effect.
            using var target = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            source.CopyTo(target);
        }
    }

    /// <summary>
    /// Zip entries can use either slash, so both count as marking a directory.
    /// </summary>
    private static bool IsDirectoryEntry(string entryName) => entryName.EndsWith("/", StringComparison.Ordinal) || entryName.EndsWith("\\", StringComparison.Ordinal);

    private static string FormatEntrySize(ZipArchiveEntry entry) => IsDirectoryEntry(entry.FullName) ? "empty" :
        entry.Length <= 0L ? "empty" :
        ByteSizeLib.ByteSize.FromBytes(entry.Length).ToString();

    /// <summary>
    /// Only builds the path, and the folder is not created here. The name is a hidden sibling of
    /// the form ".{name}.{guid}.{suffix}", so a random GUID keeps repeated runs from colliding. A
    /// destination with no parent, such as a drive root, throws.
    /// </summary>
    private static DirectoryInfo CreateStagingDirectory(DirectoryInfo directory, string suffix)
    {
        var parent = directory.Parent ?? throw new InvalidOperationException($"Directory '{directory.FullName}' has no parent.");
        var staging = new DirectoryInfo(Path.Combine(parent.FullName, $".{directory.Name}.{Guid.NewGuid():N}.{suffix}"));
        if (staging.Exists)
        {
            staging.Delete(true);
        }

        return staging;
    }

    /// <summary>
    /// Checks run in this order: the null checks, then whether the archive exists on disk, then the
    /// destination path.
    /// </summary>
    private static void ValidateArguments(FileInfo archive, DirectoryInfo destination)
    {
        if (archive == null)
        {
            throw new ArgumentNullException(nameof(archive));
        }

        if (destination == null)
        {
            throw new ArgumentNullException(nameof(destination));
        }

        if (!archive.Exists)
        {
            throw new FileNotFoundException("Archive not found", archive.FullName);
        }

        if (string.IsNullOrWhiteSpace(destination.FullName))
        {
            throw new ArgumentException("Value cannot be null or whitespace.", nameof(destination));
        }
    }

    /// <summary>
    /// Empty or whitespace names pass without checks. Rooted names throw. The rest are split on
    /// either slash, and any segment that is exactly ":" throws.
    /// </summary>
    private static void ValidateEntryName(string entryName)
    {
        if (string.IsNullOrWhiteSpace(entryName))
        {
            return;
        }

        if (Path.IsPathRooted(entryName))
        {
            throw new InvalidDataException("Zip entry '" + entryName + "' is rooted. Mirror archives require relative SPT folder entries.");
        }

        var segments = entryName.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
        for (var index = 0; index < segments.Length; index++)
        {
            var isInvalid = segments[index] == ":";
            if (!isInvalid)
            {
                continue;
            }

            throw new InvalidDataException("Zip entry '" + entryName + "' uses an absolute or drive-qualified path. Mirror archives must stay inside the target SPT folder.");
        }
    }

    private static bool IsMarker(FileSystemInfo item) => string.Equals(item.Name, ".mirrored-archive", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Written into the staging folder, so the marker arrives at the destination with the swap. The
    /// debug message is only built when debug logging is enabled.
    /// </summary>
    private static void PlaceMarker(DirectoryInfo directory, FileInfo archive)
    {
        var markerPath = Path.Combine(directory.FullName, ".mirrored-archive");
        File.WriteAllText(markerPath, "managed by Sylatro Gear");
        if (Log.IsDebugEnabled)
        {
            Log.Debug("[[hazmat]]: Placed .mirrored-archive marker: " + archive.FullName + " -> " + markerPath);
        }
    }

    /// <summary>
    /// Null-safe and swallows every exception. Cleanup inside a finally block therefore cannot hide
    /// the exception already on its way out, or turn a success into a failure.
    /// </summary>
    private static void DeleteQuietly(DirectoryInfo directory)
    {
        try
        {
            if (directory != null)
            {
                if (directory.Exists)
                {
                    directory.Delete(true);
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Each column is as wide as its longest header or cell. Cells beyond the header count are left
    /// out of the widths and are never printed. Short rows are padded with empty cells.
    /// </summary>
    private static string FormatTable(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> rows)
    {
        var headerList = headers.ToList();
        var rowList = rows.Select(row => row.ToList()).ToList();
        var widths = new int[headerList.Count];
        for (var index = 0; index < headerList.Count; index++)
        {
            widths[index] = headerList[index].Length;
        }

        foreach (var row in rowList)
        {
            for (var index = 0; index < row.Count && index < widths.Length; index++)
            {
                widths[index] = Math.Max(widths[index], row[index].Length);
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

    private static void AppendRow(StringBuilder builder, IReadOnlyList<string> cells, IReadOnlyList<int> widths)
    {
        for (var index = 0; index < widths.Count; index++)
        {
            var cell = index < cells.Count ? cells[index] : string.Empty;
            // Adds two spaces between columns. For example, a width-6 "Size" column holding "1.5
            // KB" takes 8 characters.
            builder.Append(cell.PadRight(widths[index] + 2));
        }

        builder.AppendLine();
    }

    private static void AppendSeparator(StringBuilder builder, IReadOnlyList<int> widths)
    {
        for (var index = 0; index < widths.Count; index++)
        {
            // Dashes match the column width, and the two trailing spaces line up with the gap
            // AppendRow leaves.
            builder.Append(new string('-', widths[index])).Append("  ");
        }

        builder.AppendLine();
    }

    /// <summary>
    /// One table row, with every column already formatted as text for logging.
    /// </summary>
    private sealed record ExtractionPlanItem(string Action, string EntryPath, string DestinationPath, string DestinationState, string Size);
}
