/*
 * Unpacks a zip archive into a directory, either directly in place or by staging a complete copy
 * and swapping it in. Both public extension methods validate the request, read and check every
 * entry path before writing anything, log a padded text table of planned changes, then extract.
 * The install path extracts into a hidden sibling folder and adds a marker file there. It then
 * renames the old target aside, renames the staging folder into place, and moves the old folder
 * back if that second rename fails. Report rows pass through PlannedChange records into
 * BuildTable.
 */
using System.IO.Compression;
using System.Text;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class ArchiveInstaller
{
    /// <summary>
    /// Shared by both public methods for the change report and for the marker debug message.
    /// </summary>
    private static readonly IFluentLog Logger = typeof(ArchiveInstaller).PrepareLogger();
    /// <summary>
    /// The marker file written into each staged copy; entries with this name at any depth are left
    /// out of the deletion rows of the mirror report.
    /// </summary>
    private const string MirroredArchiveFileName = ".mirrored-archive";

    /// <summary>
    /// Extracts in place: existing files with matching names are truncated and rewritten, and files
    /// not in the archive stay where they are. An entry with a rooted path or a ".." segment throws
    /// before any file is written, though the destination folder already exists by then.
    /// </summary>
    public static void ExtractArchive(this FileInfo sourceArchiveFileName, DirectoryInfo destinationDirectoryName)
    {
        ValidateArchiveRequest(sourceArchiveFileName, destinationDirectoryName);

        destinationDirectoryName.Create();
            
        using var archive = ZipFile.OpenRead(sourceArchiveFileName.FullName);
        // The entries are materialised and checked up front and must be used while the archive is
        // still open, because ZipArchiveEntry.Open reads from it.
        var entries = ReadArchiveEntries(archive);
        Logger.Info(BuildMirroredArchiveReport("Mirrored archive", sourceArchiveFileName, destinationDirectoryName, BuildArchiveReportRows(destinationDirectoryName, entries)));
        ExtractArchiveEntries(destinationDirectoryName, entries);
    }
        
    /// <summary>
    /// Every path that does not throw returns true, so failures reach the caller only as
    /// exceptions.
    /// </summary>
    public static bool InstallArchive(this FileInfo sourceArchiveFileName, DirectoryInfo destinationDirectoryName)
    {
        ValidateArchiveRequest(sourceArchiveFileName, destinationDirectoryName);

        var parentDirectory = destinationDirectoryName.Parent;
        if (parentDirectory != null)
        {
            parentDirectory.Create();
        }

        // For a target "/opt/tool" this yields "/opt/.tool.<32 hex digits>.mirrored-archive", in
        // the same parent, so the later moves are renames within one folder.
        var stagingDirectoryName = CreateSiblingPath(destinationDirectoryName, ".mirrored-archive");
        var stagingDirectoryRetained = false;
        try
        {
            IReadOnlyList<ZipArchiveEntry> entries;
            using (var archive = ZipFile.OpenRead(sourceArchiveFileName.FullName))
            {
                entries = ReadArchiveEntries(archive);
                Logger.Info(BuildMirroredArchiveReport("Mirrored archive", sourceArchiveFileName, destinationDirectoryName, BuildMirrorReportRows(destinationDirectoryName, entries)));
                stagingDirectoryName.Create();
                ExtractArchiveEntries(stagingDirectoryName, entries);
                // The marker lands in the staging folder and moves into the target along with the
                // extracted files.
                WriteTransientSyncMarker(stagingDirectoryName, sourceArchiveFileName);
            }

            // The old target is set aside only after the staging copy is fully extracted, so a bad
            // entry or failed write leaves the existing folder untouched.
            DirectoryInfo? backupDirectoryName = null;
            if (destinationDirectoryName.Exists)
            {
                // CreateSiblingPath has already read Exists on this DirectoryInfo and cached
                // false.
                backupDirectoryName = CreateSiblingPath(destinationDirectoryName, "previous");
                Directory.Move(destinationDirectoryName.FullName, backupDirectoryName.FullName);
            }

            try
            {
                // DirectoryInfo.MoveTo repoints this instance at the destination, so from here on
                // deleting stagingDirectoryName would delete the newly installed folder.
                stagingDirectoryName.MoveTo(destinationDirectoryName.FullName);
            }
            catch
            {
                if (backupDirectoryName != null)
                {
                    Directory.Move(backupDirectoryName.FullName, destinationDirectoryName.FullName);
                }

                throw;
            }

            // Set only after the move succeeds, so the finally block does not delete the folder
            // that stagingDirectoryName now refers to.
            stagingDirectoryRetained = true;
            // Refresh discards the false Exists value cached in CreateSiblingPath; without it
            // TryDeleteDirectory would see no directory and leave the backup behind.
            backupDirectoryName?.Refresh();
            TryDeleteDirectory(backupDirectoryName);
            return true;
        }
        finally
        {
            // Any throw before the move, including validation of an entry or a failed rename of
            // the old target, reaches here and removes the partial staging folder.
            if (!stagingDirectoryRetained)
            {
                TryDeleteDirectory(stagingDirectoryName);
            }
        }
    }

    /// <summary>
    /// Throws InvalidDataException on the first bad entry, so no caller starts extracting from a
    /// partly checked archive.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> ReadArchiveEntries(ZipArchive archive)
    {
        var entries = new List<ZipArchiveEntry>();
        foreach (var entry in archive.Entries)
        {
            ValidateArchiveEntryPath(entry.FullName);
            entries.Add(entry);
        }

        return entries;
    }

    /// <summary>
    /// For a destination holding bin/tool.dll, entry "bin/tool.dll" gives "Overwrite file" with
    /// state "file exists", and entry "docs/" gives "Create directory" whatever the state.
    /// </summary>
    private static IReadOnlyList<PlannedChange> BuildArchiveReportRows(
        DirectoryInfo destinationDirectoryName,
        IReadOnlyList<ZipArchiveEntry> archiveEntries)
    {
        var rows = new List<PlannedChange>();
        foreach (var archiveEntry in archiveEntries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destinationDirectoryName.FullName, archiveEntry.FullName));
            var destinationState = File.Exists(destinationPath)
                ? "file exists"
                : Directory.Exists(destinationPath)
                    ? "directory exists"
                    : "missing";

            var action = archiveEntry.FullName.EndsWith("/", StringComparison.Ordinal) || archiveEntry.FullName.EndsWith("\\", StringComparison.Ordinal)
                ? "Create directory"
                : destinationState == "missing"
                    ? "Extract file"
                    : "Overwrite file";

            rows.Add(new PlannedChange(
                action,
                archiveEntry.FullName,
                destinationPath,
                destinationState,
                BuildArchiveEntrySize(archiveEntry)));
        }

        return rows;
    }

    /// <summary>
    /// Adds one "Delete before mirror" row for every file and folder already under the target,
    /// recursively. The report reads as a full replacement because the whole old folder is renamed
    /// aside and later deleted.
    /// </summary>
    private static IReadOnlyList<PlannedChange> BuildMirrorReportRows(
        DirectoryInfo destinationDirectoryName,
        IReadOnlyList<ZipArchiveEntry> archiveEntries)
    {
        var rows = BuildArchiveReportRows(destinationDirectoryName, archiveEntries).ToList();
        var managedEntries = destinationDirectoryName.Exists
            ? destinationDirectoryName.GetFileSystemInfos("*", SearchOption.AllDirectories)
            : Array.Empty<FileSystemInfo>();

        for (var index = 0; index < managedEntries.Length; index++)
        {
            var managedEntry = managedEntries[index];
            if (IsProtectedMirrorEntry(managedEntry))
            {
                continue;
            }

            // Gives the path relative to the target, so the Entry column lines up with archive
            // entry names.
            var relativeEntryPath = Path.GetRelativePath(destinationDirectoryName.FullName, managedEntry.FullName);
            rows.Add(new PlannedChange(
                "Delete before mirror",
                relativeEntryPath,
                managedEntry.FullName,
                managedEntry is FileInfo managedFile
                    ? $"native: {ByteSize.FromBytes(managedFile.Length)}"
                    : "directory",
                managedEntry is FileInfo sizedFile
                    ? ByteSize.FromBytes(sizedFile.Length).ToString()
                    : "-"));
        }

        return rows;
    }

    private static string BuildMirroredArchiveReport(
        string title,
        FileInfo sourceArchiveFileName,
        DirectoryInfo destinationDirectoryName,
        IReadOnlyList<PlannedChange> rows)
    {
        var header = $"[{title}] {sourceArchiveFileName.FullName} -> {destinationDirectoryName.FullName}{Environment.NewLine}";
        return header + BuildTable(
            new[] { "Action", "Entry", "Destination Path", "Destination State", "Size" },
            rows.Select(row => new[] { row.Action, row.EntryPath, row.DestinationPath, row.DestinationState, row.Size }));
    }

    /// <summary>
    /// Writes into whatever root it is given: the real target in ExtractArchive, or the staging
    /// folder in InstallArchive.
    /// </summary>
    private static void ExtractArchiveEntries(DirectoryInfo destinationDirectoryName, IReadOnlyList<ZipArchiveEntry> archiveEntries)
    {
        foreach (var archiveEntry in archiveEntries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destinationDirectoryName.FullName, archiveEntry.FullName));

            if (IsDirectoryEntry(archiveEntry.FullName))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            // Archives may omit directory entries, so each file's parent folder is created on
            // demand.
            var parentDirectory = Path.GetDirectoryName(destinationPath);

            Directory.CreateDirectory(parentDirectory ?? destinationDirectoryName.FullName);

            using var inputStream = archiveEntry.Open();
            // FileMode.Create truncates an existing file, so re-extracting overwrites rather than
            // appends.
            using var outputStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            inputStream.CopyTo(outputStream);
        }
    }

    /// <summary>
    /// Zip entry names ending in a separator denote folders; both separators are accepted.
    /// </summary>
    private static bool IsDirectoryEntry(string archiveEntryName)
    {
        return archiveEntryName.EndsWith("/", StringComparison.Ordinal)
               || archiveEntryName.EndsWith("\\", StringComparison.Ordinal);
    }

    private static string BuildArchiveEntrySize(ZipArchiveEntry archiveEntry)
    {
        if (IsDirectoryEntry(archiveEntry.FullName))
        {
            return "-";
        }

        // Length is the uncompressed size, so empty files show "-" just as directories do.
        return archiveEntry.Length <= 0
            ? "-"
            : ByteSize.FromBytes(archiveEntry.Length).ToString();
    }

    private static DirectoryInfo CreateSiblingPath(DirectoryInfo directoryInfo, string suffix)
    {
        var parentDirectory = directoryInfo.Parent;
        if (parentDirectory == null)
        {
            throw new InvalidOperationException($"Cannot create a sibling path for '{directoryInfo.FullName}' because it has no parent directory");
        }

        // The "N" format gives 32 hex digits without hyphens, and the leading dot hides the folder
        // on Unix-like systems.
        var siblingDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, $".{directoryInfo.Name}.{Guid.NewGuid():N}.{suffix}"));
        if (siblingDirectory.Exists)
        {
            siblingDirectory.Delete(recursive: true);
        }

        return siblingDirectory;
    }

    private static void ValidateArchiveRequest(FileInfo sourceArchiveFileName, DirectoryInfo destinationDirectoryName)
    {
        if (sourceArchiveFileName == null)
        {
            throw new ArgumentNullException(nameof(sourceArchiveFileName));
        }

        if (destinationDirectoryName == null)
        {
            throw new ArgumentNullException(nameof(destinationDirectoryName));
        }

        if (!sourceArchiveFileName.Exists)
        {
            throw new FileNotFoundException("Archive file does not exist", sourceArchiveFileName.FullName);
        }

        // Checked after the existence test on the archive, so a missing archive is reported first.
        if (string.IsNullOrWhiteSpace(destinationDirectoryName.FullName))
        {
            throw new ArgumentException("Destination directory name cannot be empty", nameof(destinationDirectoryName));
        }
    }

    /// <summary>
    /// Splits on both separators and rejects any segment exactly "..": "a/../b" throws, while
    /// "a..b/c" passes because no segment equals "..". Empty names return without error.
    /// </summary>
    private static void ValidateArchiveEntryPath(string archiveEntryPath)
    {
        if (string.IsNullOrWhiteSpace(archiveEntryPath))
        {
            return;
        }

        // Uses the raw name, so rooted forms such as "/etc/x" are rejected before normalisation.
        if (Path.IsPathRooted(archiveEntryPath))
        {
            throw new InvalidDataException($"Archive entry '{archiveEntryPath}' must not be absolute");
        }

        var normalizedPath = archiveEntryPath.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
        var parts = normalizedPath.Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
        for (var index = 0; index < parts.Length; index++)
        {
            if (parts[index] == "..")
            {
                throw new InvalidDataException($"Archive entry '{archiveEntryPath}' must not contain parent directory segments");
            }
        }
    }

    private static bool IsProtectedMirrorEntry(FileSystemInfo entry)
    {
        return string.Equals(entry.Name, MirroredArchiveFileName, StringComparison.OrdinalIgnoreCase);
    }

    private static void WriteTransientSyncMarker(DirectoryInfo destinationDirectoryName, FileInfo sourceArchiveFileName)
    {
        var markerPath = Path.Combine(destinationDirectoryName.FullName, MirroredArchiveFileName);
        File.WriteAllText(markerPath, "mirrored archive marker");
        // The check avoids building the concatenated string when debug output is off.
        if (Logger.IsDebugEnabled)
        {
            Logger.Debug("Created archive transient marker for source " + sourceArchiveFileName.FullName + ", path: " + markerPath);
        }
    }

    /// <summary>
    /// Swallows every exception, so a failed cleanup neither hides an exception already propagating
    /// nor turns a completed install into a failure.
    /// </summary>
    private static void TryDeleteDirectory(DirectoryInfo? directoryInfo)
    {
        try
        {
            if (directoryInfo != null && directoryInfo.Exists)
            {
                directoryInfo.Delete(recursive: true);
            }
        }
        catch
        {
            // best-effort cleanup
        }
    }

    /// <summary>
    /// Each column is as wide as its longest cell or header: header "Size" (4) with a cell "1.5 KB"
    /// (6) gives width 6, printed as 8 characters with two spaces of padding. Cells past the header
    /// count are ignored.
    /// </summary>
    private static string BuildTable(IReadOnlyList<string> headers, IEnumerable<IEnumerable<string>> rows)
    {
        var allRows = new List<IReadOnlyList<string>> { headers.ToList() };
        allRows.AddRange(rows.Select(row => row.ToList()));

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
        AppendTableRow(builder, headers, widths);
        AppendTableSeparator(builder, widths);
        foreach (var row in allRows.Skip(1))
        {
            AppendTableRow(builder, row, widths);
        }

        return builder.ToString();
    }

    private static void AppendTableRow(StringBuilder builder, IReadOnlyList<string> cells, IReadOnlyList<int> widths)
    {
        for (var index = 0; index < widths.Count; index++)
        {
            // Rows shorter than the header get blank cells, so columns stay aligned.
            var cell = index < cells.Count ? cells[index] : string.Empty;
            builder.Append(cell.PadRight(widths[index] + 2));
        }

        builder.AppendLine();
    }

    private static void AppendTableSeparator(StringBuilder builder, IReadOnlyList<int> widths)
    {
        for (var index = 0; index < widths.Count; index++)
        {
            // Dashes match the column width, and two spaces follow to match the padding in
            // AppendTableRow.
            builder.Append(new string('-', widths[index])).Append("  ");
        }

        builder.AppendLine();
    }

    /// <summary>
    /// One report row; the five fields map in order to the five table columns built in
    /// BuildMirroredArchiveReport.
    /// </summary>
    private sealed record PlannedChange(
        string Action,
        string EntryPath,
        string DestinationPath,
        string DestinationState,
        string Size);
}
