/*
 * Extracts a zip archive into a directory, either in place or by mirroring, where the archive is
 * unpacked into a sibling temporary folder that then replaces the target. Both paths read and
 * check every entry name before writing, rejecting absolute paths and ".." segments. They then log
 * a plan table of what each entry will do, and only then write files. Mirroring also writes a
 * marker file into the new folder. Its plan lists every existing item under the target, except the
 * marker, as a removal, because the swap replaces the whole folder. The table is rendered by a
 * small padded-column text formatter.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class ArchiveMirror
{
    /// <summary>
    /// Used as a whole file name, not as an extension. The marker file is named exactly this at the
    /// root of a mirrored folder, and the plan skips any item with this name, compared
    /// case-insensitively, at any depth.
    /// </summary>
    private const string ArchiveMirroredMarkerFileExtension = ".mirrored-archive";
        
    private static readonly IFluentLog Log = typeof(ArchiveMirror).PrepareLogger();
        
    /// <summary>
    /// Writes over the destination in place. Files already there that the archive lacks are kept,
    /// and an error partway through leaves a partly written destination.
    /// </summary>
    public static void ExtractArchive(this FileInfo zippedFile, DirectoryInfo destination)
    {
        VerifyInputs(zippedFile, destination);
        destination.Create();

        using var zip = ZipFile.OpenRead(zippedFile.FullName);
        var archiveEntries = EnumerateEntries(zip);
        Log.Info(MakeReportReportFor("Extracting build artifacts:", zippedFile, destination, MakeReport(destination, archiveEntries)));
        ExtractArchiveToDirectory_WriteExtraction(destination, archiveEntries);
    }

    /// <summary>
    /// Every return yields true. Any failure surfaces as an exception, with the existing target
    /// restored and the temporary folder removed where possible.
    /// </summary>
    public static bool ExtractArchiveSafely(this FileInfo zippedFile, DirectoryInfo destinationDir)
    {
        VerifyInputs(zippedFile, destinationDir);
        // The parent must exist so that the temporary folder can be created next to the target.
        // When there is no parent, GetTemporaryOutput throws InvalidOperationException.
        var destinationParentDir = destinationDir.Parent;
        switch (destinationParentDir)
        {
            case null: break;
            default: destinationParentDir.Create(); break;
        }
        // For a target ".../out/bin" this yields ".../out/~bin~<32 hex digits>~ZipExtractor".
        // Keeping it in the same parent lets Directory.Move work, since that call cannot cross
        // volumes.
        var temporaryDestination = GetTemporaryOutput(destinationDir, "ZipExtractor");

        // The temporary folder is deleted in the finally block unless it has become the target.
        var shouldClearTemporaryDirectory = true;
        var shouldReportChanges = false;
        try
        {
            using (var zip = ZipFile.OpenRead(zippedFile.FullName))
            {
                var entries = EnumerateEntries(zip);
                // The plan is computed against the current target before anything is written, so
                // it shows what the swap will replace.
                Log.Info(MakeReportReportFor("Mirroring build artifacts:", zippedFile, destinationDir, MakeReportWithUnexpectedDestinationFiles(destinationDir, entries)));
                    
                temporaryDestination.Create();
                ExtractArchiveToDirectory_WriteExtraction(temporaryDestination, entries);
                // The marker is written last, so it is only present in a folder that holds the
                // full extraction.
                ExtractArchiveToDirectory_MirroredMarkerFileMake(temporaryDestination, zippedFile);
            }

            // The old target is moved aside only after the temporary folder holds the full extraction
            // and the marker, so a failed read or write leaves the existing target untouched.
            string previousDestination = null;
            switch (destinationDir.Exists)
            {
                case true:
                    // The old target gets its own unique sibling name, so it can be restored if
                    // the next move fails.
                    previousDestination = GetTemporaryOutput(destinationDir, "ZipPrevious").FullName;
                    Directory.Move(destinationDir.FullName, previousDestination);
                    break;
            }

            // Between the move aside above and this move the target does not exist; if the move
            // throws, the old contents are moved back and the finally block removes the temporary copy.
            try
            {
                temporaryDestination.MoveTo(destinationDir.FullName);
            }
            catch
            {
                if (previousDestination != null)
                {
                    Directory.Move(previousDestination, destinationDir.FullName);
                }

                throw;
            }
            // DirectoryInfo.MoveTo repoints temporaryDestination at the new path. Leaving the flag
            // set would make the finally block delete the freshly installed target.
            shouldClearTemporaryDirectory = false;
            shouldReportChanges = true;
            // Errors while deleting the old copy are swallowed, so a "~ZipPrevious" folder may be
            // left beside the target.
            ExtractArchiveToDirectory_DisposeDirectory(previousDestination == null ? null : new DirectoryInfo(previousDestination));
                
            return shouldReportChanges;
        }
        catch
        {
            throw;
        }
        finally
        {
            switch (shouldClearTemporaryDirectory)
            {
                case true:
                    ExtractArchiveToDirectory_DisposeDirectory(temporaryDestination);
                    break;
            }
        }
    }

    /// <summary>
    /// Validates every entry before returning the list. One unsafe name therefore aborts the call
    /// before any file is extracted.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> EnumerateEntries(ZipArchive archive)
    {
        var archiveEntries = new List<ZipArchiveEntry>();
        foreach (var entry in archive.Entries)
        {
            EnsureSafeRelativePath(entry.FullName);
            archiveEntries.Add(entry);
        }
        return archiveEntries;
    }

    private static IReadOnlyList<PlanEntry> MakeReport(DirectoryInfo destination, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var result = new List<PlanEntry>();
        foreach (var entry in entries)
        {
            // GetFullPath resolves the combined path the same way the writer does, so the plan
            // shows the exact file that will be touched.
            var destinationPath = Path.GetFullPath(Path.Combine(destination.FullName, entry.FullName));
            var destinationState = File.Exists(destinationPath) ? "file" : Directory.Exists(destinationPath) ? "directory" : "missing";
            // Names ending in a separator become "create-dir". Otherwise the action is "extract"
            // when nothing exists at the path, and "overwrite" when a file or a directory already
            // does.
            result.Add(new(
                Action: entry.FullName.EndsWith("/", StringComparison.Ordinal) || entry.FullName.EndsWith("\\", StringComparison.Ordinal) ? "create-dir" : destinationState == "missing" ? "extract" : "overwrite",
                EntryPath: entry.FullName,
                DestinationPath: destinationPath,
                DestinationState: destinationState,
                Size: MakeEntrySizeInfo(entry)
            ));
        }
        return result;
    }
        
    private static IReadOnlyList<PlanEntry> MakeReportWithUnexpectedDestinationFiles(DirectoryInfo extractionTarget, IReadOnlyList<ZipArchiveEntry> entries)
    {
        var result = MakeReport(extractionTarget, entries).ToList();
        // A recursive listing of everything already under the target. Each item is added as
        // "remove" even when the archive holds the same path, because the swap discards the old
        // folder whole.
        var existingItems = extractionTarget.Exists ? extractionTarget.GetFileSystemInfos("*", SearchOption.AllDirectories) : Array.Empty<FileSystemInfo>();
        for (var fileSystemEntryIndex = 0; fileSystemEntryIndex < existingItems.Length; fileSystemEntryIndex++)
        {
            var fileSystemEntry = existingItems[fileSystemEntryIndex];
            // The marker is left out, as it belongs to the mirroring mechanism and not to the
            // extracted content.
            if (ExtractArchiveToDirectory_MirroredMarkerFileExists(fileSystemEntry)) continue;

            var relativePath = Path.GetRelativePath(extractionTarget.FullName, fileSystemEntry.FullName);
            result.Add(new(
                Action: "remove",
                EntryPath: relativePath,
                DestinationPath: fileSystemEntry.FullName,
                DestinationState: fileSystemEntry is FileInfo existingFile ? $"file ({ByteSize.FromBytes(existingFile.Length)})" : "<not existing>",
                Size: fileSystemEntry is FileInfo sizedFile ? ByteSize.FromBytes(sizedFile.Length).ToString() : "-"
            ));
        }

        return result;
    }
        
    private static string MakeReportReportFor(string title, FileInfo source, DirectoryInfo destination, IReadOnlyList<PlanEntry> entries)
    {
        // The header line names the source and destination. The table follows on the next line.
        var header = $"{title} source: {source.FullName}, destination: {destination.FullName}{Environment.NewLine}";
        return header + FormatTableFor(
            new ReadOnlyArrayList<string>(new[] {"Action", "Entry Path", "Destination Path", "Destination State", "Size"}),
            entries.Select(x => new[] { x.Action, x.EntryPath, x.DestinationPath, x.DestinationState, x.Size})
        );
    }

    private static void ExtractArchiveToDirectory_WriteExtraction(DirectoryInfo destination, IReadOnlyList<ZipArchiveEntry> entries)
    {
        foreach (var entry in entries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destination.FullName, entry.FullName));

            // Directory entries only create the folder and carry no data.
            switch (EntryIsDirectory(entry.FullName))
            {
                case true:
                    Directory.CreateDirectory(destinationPath);
                    continue;
            }

            // Parent folders are created per file, because an archive may hold a file without a
            // matching directory entry.
            var destinationDirectory = Path.GetDirectoryName(destinationPath) ?? destination.FullName;
            Directory.CreateDirectory(destinationDirectory);

            using var zipEntryStream = entry.Open();
            // FileMode.Create truncates any existing file, so a shorter entry leaves no trailing
            // old bytes.
            using var outputStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            zipEntryStream.CopyTo(outputStream);
        }
    }

    private static bool EntryIsDirectory(string entryPath)
    {
        // Zip entries may use either separator. A trailing one marks a directory.
        return entryPath.EndsWith("/", StringComparison.Ordinal) || entryPath.EndsWith("\\", StringComparison.Ordinal);
    }
        
    private static string MakeEntrySizeInfo(ZipArchiveEntry entry)
    {
        // Directories and empty files both show "-". Only a positive length is formatted through
        // ByteSize.
        switch (EntryIsDirectory(entry.FullName))
        {
            case true: return "-";
            default:
            {
                switch (entry.Length)
                {
                    case > 0: return ByteSize.FromBytes(entry.Length).ToString();
                    default : return "-";
                }
            }
        }
    }
        
    private static DirectoryInfo GetTemporaryOutput(DirectoryInfo expectedOutput, string suffix)
    {
        var destinationParent = expectedOutput.Parent;
        // Without a parent there is nowhere to place a sibling folder, so root targets are refused
        // here.
        if (destinationParent == null)
            throw new InvalidOperationException($"could not find parent directory for {expectedOutput.FullName}");

        var destinationParentPath = destinationParent.FullName;
        // The "N" GUID format gives 32 hex digits without hyphens, so a name clash is unlikely.
        // The delete below only runs if the name is already taken.
        var temporaryDir = new DirectoryInfo(Path.Combine(destinationParentPath, $"~{expectedOutput.Name}~{Guid.NewGuid():N}~{suffix}"));

        switch (temporaryDir.Exists)
        {
            case true:
                temporaryDir.Delete(true);
                break;
        }
            
        return temporaryDir;
    }
        
    /// <summary>
    /// Checks run in order: null archive, null destination, missing archive file, then blank
    /// destination path.
    /// </summary>
    private static void VerifyInputs(FileInfo zippedFile, DirectoryInfo destination)
    {
        switch (zippedFile == null)
        {
            case true:
                throw new ArgumentNullException(nameof(zippedFile));
        }

        switch (destination == null)
        {
            case true:
                throw new ArgumentNullException(nameof(destination));
        }

        switch (zippedFile.Exists)
        {
            case false:
                throw new FileNotFoundException("Archive file not found", zippedFile.FullName);
        }

        switch (string.IsNullOrWhiteSpace(destination.FullName))
        {
            case true:
                throw new ArgumentException("Extraction target has empty path", nameof(destination));
        }
    }

    /// <summary>
    /// Blank names return without error. A rooted name throws. Otherwise both separator kinds are
    /// mapped to the platform one before splitting, so "a\..\b" and "a/../b" both yield the segment
    /// ".." and throw, while "a..b/c" passes because only an exact ".." segment counts.
    /// </summary>
    private static void EnsureSafeRelativePath(string path)
    {
        switch (string.IsNullOrWhiteSpace(path))
        {
            case true:
                return;
        }

        switch (Path.IsPathRooted(path))
        {
            case true:
                throw new InvalidDataException($"Archive entry '{path}' uses an absolute path and cannot be extracted safely.");
        }

        var normalized = path.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
        var segments = normalized.Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
        for (var segmentIndex = 0; segmentIndex < segments.Length; segmentIndex++)
        {
            switch (segments[segmentIndex] == "..")
            {
                case false:
                    continue;
            }
            throw new InvalidDataException($"Archive entry '{path}' contains directory traversal and cannot be extracted safely.");
        }
    }
        
    /// <summary>
    /// Matches by name alone, so a file or a folder with that name anywhere in the tree is treated
    /// as the marker.
    /// </summary>
    private static bool ExtractArchiveToDirectory_MirroredMarkerFileExists(FileSystemInfo fileSystemEntry)
    {
        return string.Equals(fileSystemEntry.Name, ArchiveMirroredMarkerFileExtension, StringComparison.OrdinalIgnoreCase);
    }
        
    private static void ExtractArchiveToDirectory_MirroredMarkerFileMake(DirectoryInfo directory, FileInfo archive)
    {
        var mirroredMarkerFile = Path.Combine(directory.FullName, ArchiveMirroredMarkerFileExtension);
        // Only the file's presence matters to this class. The text is fixed.
        File.WriteAllText(mirroredMarkerFile, "mirrored");

        switch (Log.IsDebugEnabled)
        {
            case true:
                Log.Debug($"Mirrored archive {archive.FullName}, wrote mirrored-marker to: {mirroredMarkerFile}");
                break;
        }
    }
        
    /// <summary>
    /// Accepts null, deletes recursively and swallows every exception. Cleanup therefore never
    /// hides the error that triggered it.
    /// </summary>
    private static void ExtractArchiveToDirectory_DisposeDirectory(DirectoryInfo directory)
    {
        try
        {
            switch (directory)
            {
                case not null:
                {
                    switch (directory.Exists)
                    {
                        case true:
                            directory.Delete(true);
                            break;
                    }

                    break;
                }
            } 
        }
        catch
        {
        }
    }

    /// <summary>
    /// Each column's width is the longest of its header and its cells. Cells beyond the header
    /// count are ignored. For example, header "Size" (4) with a cell "1.2 KB" (6) gives width 6,
    /// and each cell is padded to 8.
    /// </summary>
    private static string FormatTableFor(IEnumerable<string> columns, IEnumerable<IEnumerable<string>> rows)
    {
        var columnNames = columns.ToList();
        var table = rows.Select(x => x.ToList()).ToList();
        var sb = new StringBuilder();
        var columnCount = columnNames.Count;
        var columnSizes = new int[columnCount];
        for (var columnIndex = 0; columnIndex < columnCount; columnIndex++)
        {
            columnSizes[columnIndex] = columnNames[columnIndex].Length;
        }

        // discover maximum columns size
        foreach (var row in table)
        {
            for (var columnIndex = 0; columnIndex < row.Count; columnIndex++)
            {
                if (columnSizes.Length <= columnIndex)
                    break;

                columnSizes[columnIndex] = Math.Max(columnSizes[columnIndex], row[columnIndex].Length);
            }
        }

        Row(sb, columnNames, columnSizes);
        DelimiterRow(sb, columnSizes);

        foreach (var row in table)
        {
            Row(sb, row, columnSizes);
        }

        return sb.ToString();
    }

    private static void Row(StringBuilder sb, IReadOnlyList<string> row, IReadOnlyList<int> columnSizes)
    {
        // Rows shorter than the header get blank cells, so later columns stay aligned.
        for (var i = 0; i < columnSizes.Count; i++)
        {
            var value = i < row.Count ? row[i] : string.Empty;
            sb.Append(value.PadRight(columnSizes[i] + 2));
        }

        sb.AppendLine();
    }

    private static void DelimiterRow(StringBuilder sb, IReadOnlyList<int> columnSizes)
    {
        for (var i = 0; i < columnSizes.Count; i++)
        {
            // Dashes fill the column width, and two spaces follow to match the padding used in
            // Row.
            sb.Append(new string('-', columnSizes[i])).Append("  ");
        }

        sb.AppendLine();
    }

    /// <summary>
    /// One preformatted line of the plan table. Every field is already a display string.
    /// </summary>
    private sealed record PlanEntry(
        string Action,
        string EntryPath,
        string DestinationPath,
        string DestinationState,
        string Size
    );
}
