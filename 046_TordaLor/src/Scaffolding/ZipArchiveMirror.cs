/*
 * Unpacks a zip archive into a directory, either directly or by staging a full copy in a
 * dot-prefixed sibling folder and swapping it into place. Both public methods first check their
 * inputs and read and path-check every entry before anything is written. They then log a
 * fixed-width table of the planned writes and extract. The staged path also carries any
 * log4net.config files from the old destination into the new copy and drops a marker file. It then
 * moves the old destination aside and deletes whichever folder is left over once the swap succeeds
 * or fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class ZipArchiveMirror
{
    private const string MirroredArchiveSuffix = ".mirrored-archive";
        
    private static readonly IFluentLog Log = typeof(ZipArchiveMirror).PrepareLogger();

    /// <summary>
    /// Writes straight into destination, creating it if needed. Files at the same relative path are
    /// overwritten and files absent from the archive stay, so a failure partway leaves a mix of old
    /// and new content.
    /// </summary>
    public static void Extract(FileInfo archive, DirectoryInfo destination)
    {
        ValidateInputs(archive, destination);

        destination.Create();

        // The zip stays open until the method returns, because the entries read below are streamed
        // from it during extraction.
        using var zip = ZipFile.OpenRead(archive.FullName);
        var entries = ReadEntries(zip);

        // The report is built from what is on disk before extraction, so the Destination state
        // column shows what each entry will replace.
        Log.Info(BuildArchiveReport("Successfully written", archive, destination, BuildPlannedPathStructure(destination, entries)));
        ExtractArchive(destination, entries);
    }

    /// <summary>
    /// Returns true once destination has been replaced by the archive contents, and otherwise
    /// throws; no path returns false. The existing destination is swapped out only after a full
    /// unpack into a sibling work folder.
    /// </summary>
    public static bool TryExtract(FileInfo archive, DirectoryInfo destination)
    {
        ValidateInputs(archive, destination);

        // The parent is created up front because both the work folder and the folder that holds
        // the old destination are placed beside destination.
        var parent = destination.Parent;
        if (parent != null)
        {
            parent.Create();
        }

        // Only a path is computed here; the folder itself is created after every entry has passed
        // the path checks.
        var createdPath = CreateSiblingDirectory(destination, MirroredArchiveSuffix);
        // Set only after the work folder has become destination, which tells the finally block not
        // to delete it.
        var archiveWritten = false;
        try
        {
            using (var zip = ZipFile.OpenRead(archive.FullName))
            {
                var entries = ReadEntries(zip);
                Log.Info(BuildArchiveReport("Successfully mirrored", archive, destination, BuildDestinationPreview(destination, entries)));
                createdPath.Create();
                ExtractArchive(createdPath, entries);
                if (destination.Exists)
                {
                    // Copying log4net.config files from the old tree keeps local logging settings
                    // across the swap, overwriting any copy the archive placed at the same
                    // relative path.
                    foreach (var logSettings in destination.GetFiles("*", SearchOption.AllDirectories).Where(IsLogSettingsFile))
                    {
                        var target = new FileInfo(Path.Combine(createdPath.FullName, Path.GetRelativePath(destination.FullName, logSettings.FullName)));
                        target.Directory?.Create();
                        logSettings.CopyTo(target.FullName, overwrite: true);
                    }
                }

                // Writes the marker file named .mirrored-archive into the work folder root, so it
                // ends up inside the new destination.
                PreserveLogSettingsFile(createdPath, archive);
            }

            // The old destination is moved aside only after the whole archive has been unpacked into
            // the work folder, so a broken archive leaves the existing destination untouched.
            string previousPath = null;
            if (destination.Exists)
            {
                previousPath = CreateSiblingDirectory(destination, "previous").FullName;
                Directory.Move(destination.FullName, previousPath);
            }

            try
            {
                // If this move fails, the old destination is moved back before the exception is
                // rethrown, and the finally block then removes the work folder.
                createdPath.MoveTo(destination.FullName);
            }
            catch
            {
                if (previousPath != null)
                {
                    Directory.Move(previousPath, destination.FullName);
                }

                throw;
            }

            archiveWritten = true;
            // Removal of the old copy is best effort, because DeleteDirectoryIfExists discards
            // errors; a locked leftover does not fail a swap that has already finished.
            DeleteDirectoryIfExists(previousPath == null ? null : new DirectoryInfo(previousPath));
            return true;
        }
        finally
        {
            if (!archiveWritten)
            {
                DeleteDirectoryIfExists(createdPath);
            }
        }
    }

    /// <summary>
    /// All entries are checked before any is written, so a single bad path rejects the whole
    /// archive and nothing is extracted.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> ReadEntries(ZipArchive archive)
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
    /// Builds one report row per entry, with a state of file, dir or missing based on what exists
    /// now at the combined full path. Directory entries ending in .mirrored-archive get the special
    /// folder label. Otherwise a missing target is labelled Entity container and anything already
    /// present is labelled Entity.
    /// </summary>
    private static IReadOnlyList<MirrorEntry> BuildPlannedPathStructure(DirectoryInfo destination, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var rows = new List<MirrorEntry>();
        foreach (var entry in entries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destination.FullName, entry.FullName));
            var destinationState = File.Exists(destinationPath)
                ? "file"
                : Directory.Exists(destinationPath)
                    ? "dir"
                    : "missing";

            var action = entry.FullName.EndsWith(".mirrored-archive/", StringComparison.Ordinal) ||
                         entry.FullName.EndsWith(".mirrored-archive\\", StringComparison.Ordinal)
                ? "Entity/Special folder"
                : destinationState == "missing"
                    ? "Entity container"
                    : "Entity";

            rows.Add(new MirrorEntry(
                action,
                entry.FullName,
                destinationPath,
                destinationState,
                GetPlannedEntrySize(entry)));
        }

        return rows;
    }

    /// <summary>
    /// Adds a row for every file and folder already under destination, except log4net.config files,
    /// which are carried over rather than replaced. Because these rows are appended after the
    /// archive rows, a path present in both appears twice.
    /// </summary>
    private static IReadOnlyList<MirrorEntry> BuildDestinationPreview(DirectoryInfo destination, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var plannedPaths = BuildPlannedPathStructure(destination, entries).ToList();
        var destinationEntries = destination.Exists
            ? destination.GetFileSystemInfos("*", SearchOption.AllDirectories)
            : Array.Empty<FileSystemInfo>();

        for (var i = 0; i < destinationEntries.Length; i++)
        {
            var destinationEntry = destinationEntries[i];
            if (IsLogSettingsFile(destinationEntry))
            {
                continue;
            }

            var relativeEntryPath = Path.GetRelativePath(destination.FullName, destinationEntry.FullName);
            plannedPaths.Add(new MirrorEntry(
                "Existing destination entry",
                relativeEntryPath,
                destinationEntry.FullName,
                destinationEntry is FileInfo stateFile ? $"existing ({ByteSizeLib.ByteSize.FromBytes(stateFile.Length)})" : "existing",
                destinationEntry is FileInfo file ? ByteSizeLib.ByteSize.FromBytes(file.Length).ToString() : "-"));
        }

        return plannedPaths;
    }

    private static string BuildArchiveReport(
        string actionText,
        FileInfo archive,
        DirectoryInfo destination,
        IReadOnlyList<MirrorEntry> plannedPaths)
    {
        var message = $"[{actionText}] {archive.FullName} archive into {destination.FullName}{Environment.NewLine}";

        return message + FormatTable(
            new ReadOnlyArray<string>(new[] { "Action", "Entry path", "Destination path", "Destination state", "Size" }),
            plannedPaths.Select(x => new[] { x.Action, x.EntryPath, x.DestinationPath, x.DestinationState, x.Size }));
    }

    private static void ExtractArchive(DirectoryInfo destination, IReadOnlyList<ZipArchiveEntry> entries)
    {
        foreach (var entry in entries)
        {
            // Rooted names and .. segments were already rejected in ReadEntries, so the resolved
            // path is built only from relative segments under destination.
            var destinationPath = Path.GetFullPath(Path.Combine(destination.FullName, entry.FullName));

            // Entry names ending in a slash or backslash are directory entries with no content, so
            // only the folder is made.
            if (IsEntryDirectory(entry.FullName))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            // Parent folders are created for every file, because an archive need not list
            // directory entries before its files.
            var fileDirectory = Path.GetDirectoryName(destinationPath);
            if (fileDirectory is not null)
            {
                Directory.CreateDirectory(fileDirectory);
            }
            else
            {
                Directory.CreateDirectory(destination.FullName);
            }

            using var source = entry.Open();
            // FileMode.Create truncates an existing file, so repeated extraction replaces content
            // instead of appending to it.
            using var output = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            source.CopyTo(output);
        }
    }
    
    private static bool IsEntryDirectory(string entryFullName)
    {
        return entryFullName.EndsWith("/", StringComparison.Ordinal) || entryFullName.EndsWith("\\", StringComparison.Ordinal);
    }
        
    /// <summary>
    /// Directories and entries with zero length show "-"; otherwise ByteSizeLib formats the
    /// uncompressed byte count.
    /// </summary>
    private static string GetPlannedEntrySize(ZipArchiveEntry entry)
    {
        if (IsEntryDirectory(entry.FullName))
        {
            return "-";
        }

        if (entry.Length <= 0)
        {
            return "-";
        }

        return ByteSizeLib.ByteSize.FromBytes(entry.Length).ToString();
    }

    /// <summary>
    /// Builds a dot-prefixed name next to destination. For destination out and suffix previous, the
    /// result is .out.&lt;32 hex digits&gt;.previous. A folder that already has that name is
    /// deleted, and only the path is returned, so nothing is created here.
    /// </summary>
    private static DirectoryInfo CreateSiblingDirectory(DirectoryInfo destination, string suffix)
    {
        var parent = destination.Parent;
        if (parent == null)
        {
            throw new InvalidOperationException($"Cannot calculate sibling for destination '{destination.FullName}'");
        }

        var parentRoot = parent.FullName;
        var siblingPath = new DirectoryInfo(Path.Combine(parentRoot, $".{destination.Name}.{Guid.NewGuid():N}.{suffix}"));

        if (siblingPath.Exists)
        {
            siblingPath.Delete(recursive: true);
        }

        return siblingPath;
    }

    /// <summary>
    /// Runs its checks in this order: null archive, null destination, missing archive file, blank
    /// destination path. The first failure throws.
    /// </summary>
    private static void ValidateInputs(FileInfo archive, DirectoryInfo destination)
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
            throw new FileNotFoundException("Archive file was not found", archive.FullName);
        }
            
        if (string.IsNullOrWhiteSpace(destination.FullName))
        {
            throw new ArgumentException("Destination path cannot be empty", nameof(destination));
        }
    }
    
    /// <summary>
    /// Blank names pass unchecked. Both separator kinds are normalized before splitting, so a/../b
    /// and a\..\b both yield a .. segment and throw, while a..b/c passes because only a whole
    /// segment equal to .. counts.
    /// </summary>
    private static void ValidateEntryPath(string entryPath)
    {
        if (string.IsNullOrWhiteSpace(entryPath))
        {
            return;
        }

        if (Path.IsPathRooted(entryPath))
        {
            throw new InvalidDataException(string.Concat("Invalid archive entry path: ", entryPath, ", rooted paths are not allowed"));
        }

        var segments = entryPath
            .Replace('/', Path.DirectorySeparatorChar)
            .Replace('\\', Path.DirectorySeparatorChar)
            .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);

        for (var i = 0; i < segments.Length; i++)
        {
            if (segments[i] == "..")
            {
                throw new InvalidDataException(string.Concat("Invalid archive entry path: ", entryPath, ", parent directory segments are not allowed"));
            }
        }
    }

    /// <summary>
    /// Compares only the name and ignores case, so LOG4NET.CONFIG in any subfolder also matches.
    /// </summary>
    private static bool IsLogSettingsFile(FileSystemInfo file)
    {
        return string.Equals(file.Name, "log4net.config", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The marker text is fixed, and the debug message is only built when debug logging is enabled.
    /// </summary>
    private static void PreserveLogSettingsFile(DirectoryInfo createdPath, FileInfo archive)
    {
        var destination = Path.Combine(createdPath.FullName, ".mirrored-archive");
        File.WriteAllText(destination, "destination preserved because it was unpacked from the archive");

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Preserving {archive.FullName} logging configuration at the target destination: {destination}");
        }
    }

    /// <summary>
    /// A null or missing directory is a no-op. Any exception from the recursive delete is
    /// discarded, so it never escapes into the cleanup paths that call this.
    /// </summary>
    private static void DeleteDirectoryIfExists(DirectoryInfo? directory)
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

    /// <summary>
    /// Formats a basic text table for console/log output with fixed-width columns.
    /// </summary>
    private static string FormatTable(
        IEnumerable<string> header,
        IEnumerable<IEnumerable<string>> rows)
    {
        // Rows are materialized once, so the width pass and the output pass read the same values.
        var headerRow = header.ToList();
        var tableRows = rows.Select(x => x.ToList()).ToList();

        // The header sets the column count: extra cells in a row are ignored and missing ones
        // print empty. Each width is the longest of the header and its cells. For example, header
        // Size (4) with a cell 12 KB (5) gives width 5, and every cell in that column is padded to
        // 7.
        var columnWidths = new int[headerRow.Count];
        for (var i = 0; i < headerRow.Count; i++)
        {
            columnWidths[i] = headerRow[i].Length;
        }

        foreach (var row in tableRows)
        {
            for (var i = 0; i < row.Count && i < columnWidths.Length; i++)
            {
                columnWidths[i] = Math.Max(columnWidths[i], row[i].Length);
            }
        }

        var builder = new StringBuilder();

        void AppendRow(IReadOnlyList<string> row)
        {
            for (var i = 0; i < columnWidths.Length; i++)
            {
                var value = i < row.Count ? row[i] : string.Empty;
                builder.Append(value.PadRight(columnWidths[i] + 2));
            }

            builder.AppendLine();
        }

        void AppendSeparator()
        {
            for (var i = 0; i < columnWidths.Length; i++)
            {
                // Each dash run matches the column width and the two trailing spaces match the
                // padding in AppendRow, so the separator lines up under the header.
                builder.Append(new string('-', columnWidths[i])).Append("  ");
            }

            builder.AppendLine();
        }

        AppendRow(headerRow);
        AppendSeparator();

        foreach (var row in tableRows)
        {
            AppendRow(row);
        }

        return builder.ToString();
    }
    
    /// <summary>
    /// One row of the report table, with every value preformatted as a string in the same order as
    /// the header columns.
    /// </summary>
    private sealed record MirrorEntry(
        string Action,
        string EntryPath,
        string DestinationPath,
        string DestinationState,
        string Size);
}
