/*
 * Extracts a zip archive into a directory, in one of two ways: ExtractArchive writes entries
 * straight into the destination, while TryExtractArchive extracts into a uniquely named sibling
 * staging directory, adds a marker file, then deletes the old destination and moves the staging
 * directory into its place. Both paths first check the arguments and run every entry name through
 * ValidateEntryName before writing any file. Both log a table built by FormatTable. For the
 * mirrored path, the table also lists what already exists in the destination. When the mirrored
 * path fails before the final move, the staging directory is removed on a best-effort basis.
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
    private static readonly IFluentLog Log = typeof(ArchiveExtractor).PrepareLogger();
    /// <summary>
    /// Appended to staging directory names. The marker file written into the staging directory uses
    /// the same text as a literal name.
    /// </summary>
    private const string MirroredArchiveDirectorySuffix = ".mirrored-archive";

    /// <summary>
    /// Writes over matching files already in the destination and leaves unrelated existing files in
    /// place. The plan is logged before any entry is written.
    /// </summary>
    public static void ExtractArchive(FileInfo sourceArchiveFile, DirectoryInfo destinationDirectory)
    {
        EnsureValidArguments(sourceArchiveFile, destinationDirectory);
        destinationDirectory.Create();
        using var archive = ZipFile.OpenRead(sourceArchiveFile.FullName);
        var extractionGroups = GetExtractionGroups(archive);
        Log.Info(BuildExtractionPlan("Extracted archive", sourceArchiveFile, destinationDirectory, BuildExtractionPlan(destinationDirectory, extractionGroups)));
        ExtractEntries(destinationDirectory, extractionGroups);
    }

    /// <summary>
    /// Returns true on success. Every failure surfaces as an exception rather than a false result.
    /// The parent is created up front because the staging directory is built inside it.
    /// </summary>
    public static bool TryExtractArchive(FileInfo sourceArchiveFile, DirectoryInfo destinationDirectory)
    {
        EnsureValidArguments(sourceArchiveFile, destinationDirectory);
        var parentDirectory = destinationDirectory.Parent;
        if (parentDirectory is not null)
        {
            parentDirectory.Create();
        }

        // The staging directory sits in the same parent as the destination, so the later MoveTo
        // renames it within one directory rather than copying across locations.
        var stagingDirectory = CreateMirroredArchiveStagingDirectory(destinationDirectory, MirroredArchiveDirectorySuffix);
        var completed = false;
        // The completed flag is set only after the move succeeds, so any exception before that
        // point makes the finally block delete the staging directory.
        try
        {
            // The archive is disposed before the filesystem swap, so its file handle is released
            // before the directories are moved.
            using (var archive = ZipFile.OpenRead(sourceArchiveFile.FullName))
            {
                var extractionGroups = GetExtractionGroups(archive);
                Log.Info(BuildExtractionPlan("Mirroring archive", sourceArchiveFile, destinationDirectory, BuildDestinationState(destinationDirectory, extractionGroups)));
                stagingDirectory.Create();
                ExtractEntries(stagingDirectory, extractionGroups);
                WriteMirroredArchiveMetadata(stagingDirectory, sourceArchiveFile);
            }

            // The old destination is deleted recursively first because DirectoryInfo.MoveTo throws
            // if the target path already exists.
            if (destinationDirectory.Exists)
            {
                destinationDirectory.Delete(true);
            }

            stagingDirectory.MoveTo(destinationDirectory.FullName);
            completed = true;
            return true;
        }
        finally
        {
            if (!completed)
            {
                CleanupStagingDirectory(stagingDirectory);
            }
        }
    }

    /// <summary>
    /// Validates all entries before returning them, so one bad name aborts the whole run with
    /// InvalidDataException before any entry is extracted. Archive order is preserved.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> GetExtractionGroups(ZipArchive archive)
    {
        var result = new List<ZipArchiveEntry>();
        foreach (var entry in archive.Entries)
        {
            ValidateEntryName(entry.FullName);
            result.Add(entry);
        }

        return result;
    }

    /// <summary>
    /// Each destination path is resolved to a full path and then probed on disk. For example, entry
    /// "docs/a.txt" under /out becomes /out/docs/a.txt, and if nothing exists there, the row reads
    /// ExtractFile with state dst:Missing.
    /// </summary>
    private static IReadOnlyList<ExtractionEntry> BuildExtractionPlan(DirectoryInfo destinationDirectory, IReadOnlyList<ZipArchiveEntry> extractionGroups)
    {
        var result = new List<ExtractionEntry>();
        foreach (var entry in extractionGroups)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destinationDirectory.FullName, entry.FullName));
            var destinationState = File.Exists(destinationPath)
                ? "dst:File"
                : Directory.Exists(destinationPath)
                    ? "dst:Directory"
                    : "dst:Missing";
            result.Add(new(InferAction(entry, destinationState), entry.FullName, destinationPath, destinationState, InferSize(entry)));
        }

        return result;
    }

    /// <summary>
    /// Starts from the per-entry plan, then appends one row for every file and folder already under
    /// the destination, searched recursively, so the log shows what the swap will replace.
    /// </summary>
    private static IReadOnlyList<ExtractionEntry> BuildDestinationState(DirectoryInfo destinationDirectory, IReadOnlyList<ZipArchiveEntry> extractionGroups)
    {
        var result = BuildExtractionPlan(destinationDirectory, extractionGroups).ToList();
        var directoryEntries = destinationDirectory.Exists ? destinationDirectory.GetFileSystemInfos("*", SearchOption.AllDirectories) : [];
        for (var index = 0; index < directoryEntries.Length; index++)
        {
            var entry = directoryEntries[index];
            // Skips the marker file at any depth, since the recursive search also visits
            // subfolders.
            if (IsMirroredArchiveMetadataEntry(entry))
            {
                continue;
            }

            var relativePath = Path.GetRelativePath(destinationDirectory.FullName, entry.FullName);
            result.Add(new(
                "Directory",
                relativePath,
                entry.FullName,
                entry is FileInfo file ? $"dst:File:{ByteSizeLib.ByteSize.FromBytes(file.Length)}" : "dst:Directory:",
                entry is FileInfo fileSize ? $"{ByteSizeLib.ByteSize.FromBytes(fileSize.Length)}" : string.Empty));
        }

        return result;
    }

    private static string BuildExtractionPlan(string header, FileInfo sourceArchiveFile, DirectoryInfo destinationDirectory, IReadOnlyList<ExtractionEntry> entries)
    {
        return $"{header}, archive: {sourceArchiveFile.FullName}, destination: {destinationDirectory.FullName}{Environment.NewLine}" +
            FormatTable(["Action", "EntryPath", "DestinationPath", "DestinationState", "Size"], entries.Select(x => new[] { x.Action, x.EntryPath, x.DestinationPath, x.DestinationState, x.Size }));
    }

    /// <summary>
    /// Directory entries only create folders. File entries create their parent folder first,
    /// because archives may omit explicit folder entries.
    /// </summary>
    private static void ExtractEntries(DirectoryInfo destinationDirectory, IReadOnlyList<ZipArchiveEntry> extractionGroups)
    {
        foreach (var entry in extractionGroups)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(destinationDirectory.FullName, entry.FullName));

            if (IsDirectoryEntry(entry.FullName))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            var destinationDirectoryPath = Path.GetDirectoryName(destinationPath);
            // Path.GetDirectoryName returns null only for a root path, so in that case the
            // destination root is used as the folder to create.
            if (destinationDirectoryPath is null)
            {
                destinationDirectoryPath = destinationDirectory.FullName;
            }

            Directory.CreateDirectory(destinationDirectoryPath);

            using var entryStream = entry.Open();
            // FileMode.Create truncates an existing file, so a repeated extraction overwrites
            // files rather than appending to them.
            using var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            entryStream.CopyTo(fileStream);
        }
    }

    /// <summary>
    /// Zip tools may write either separator, so both a trailing slash and a trailing backslash mark
    /// a directory entry.
    /// </summary>
    private static bool IsDirectoryEntry(string entryPath)
    {
        return entryPath.EndsWith("/", StringComparison.Ordinal) || entryPath.EndsWith("\\", StringComparison.Ordinal);
    }

    private static string InferAction(ZipArchiveEntry entry, string destinationState)
    {
        return IsDirectoryEntry(entry.FullName)
            ? "DirectoryEntry"
            : destinationState == "dst:Missing"
                ? "ExtractFile"
                : "ReplaceDirectory";
    }

    /// <summary>
    /// Directory entries and zero-length files get an empty size cell instead of a formatted zero.
    /// </summary>
    private static string InferSize(ZipArchiveEntry entry)
    {
        return IsDirectoryEntry(entry.FullName) || entry.Length <= 0
            ? string.Empty
            : ByteSizeLib.ByteSize.FromBytes(entry.Length).ToString();
    }

    /// <summary>
    /// The name combines a leading dot, the destination name, a 32-character hexadecimal GUID and
    /// the suffix, so concurrent runs against the same destination get distinct staging folders.
    /// </summary>
    private static DirectoryInfo CreateMirroredArchiveStagingDirectory(DirectoryInfo destinationDirectory, string suffix)
    {
        var parentDirectory = destinationDirectory.Parent;
        if (parentDirectory is null)
        {
            throw new InvalidOperationException($"Destination directory must have a parent: {destinationDirectory.FullName}");
        }

        var stagingDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, $".{destinationDirectory.Name}.{Guid.NewGuid():N}.{suffix}"));
        if (stagingDirectory.Exists)
        {
            stagingDirectory.Delete(true);
        }

        return stagingDirectory;
    }

    /// <summary>
    /// Checks run in a fixed order: nulls first, then that the archive exists, then that the
    /// destination path is not blank.
    /// </summary>
    private static void EnsureValidArguments(FileInfo sourceArchiveFile, DirectoryInfo destinationDirectory)
    {
        if (sourceArchiveFile is null)
        {
            throw new ArgumentNullException(nameof(sourceArchiveFile));
        }

        if (destinationDirectory is null)
        {
            throw new ArgumentNullException(nameof(destinationDirectory));
        }

        if (!sourceArchiveFile.Exists)
        {
            throw new FileNotFoundException("Source archive has not been found", sourceArchiveFile.FullName);
        }

        if (string.IsNullOrWhiteSpace(destinationDirectory.FullName))
        {
            throw new ArgumentException("Destination directory path cannot be empty", nameof(destinationDirectory));
        }
    }

    /// <summary>
    /// Blank names pass without checks. Rooted names are rejected. Both separators are normalized
    /// before splitting, so "a/../b" and "a\..\b" both yield a ".." segment and throw, while a name
    /// such as "a..b" is a single segment and passes.
    /// </summary>
    private static void ValidateEntryName(string entryPath)
    {
        if (string.IsNullOrWhiteSpace(entryPath))
        {
            return;
        }

        if (Path.IsPathRooted(entryPath))
        {
            throw new InvalidDataException($"Malicious archive entry: absolute path detected ({entryPath})");
        }

        var parts = entryPath.Replace('/', Path.DirectorySeparatorChar)
            .Replace('\\', Path.DirectorySeparatorChar)
            .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);

        for (var index = 0; index < parts.Length; index++)
        {
            if (parts[index] == "..")
            {
                throw new InvalidDataException($"Malicious archive entry: path traversal detected ({entryPath})");
            }
        }
    }

    /// <summary>
    /// The name comparison ignores case.
    /// </summary>
    private static bool IsMirroredArchiveMetadataEntry(FileSystemInfo entry)
    {
        return string.Equals(entry.Name, ".mirrored-archive", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The marker is written at the staging root, so it ends up at the destination root after the
    /// move, where BuildDestinationState hides it from the log.
    /// </summary>
    private static void WriteMirroredArchiveMetadata(DirectoryInfo stagingDirectory, FileInfo sourceArchiveFile)
    {
        var metadataPath = Path.Combine(stagingDirectory.FullName, ".mirrored-archive");
        File.WriteAllText(metadataPath, "mirrored-archive");
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Wrote mirrored archive metadata {sourceArchiveFile.FullName} -> {metadataPath}");
        }
    }

    /// <summary>
    /// Runs from a finally block, so it swallows its own exceptions to avoid replacing the
    /// exception that caused the failure.
    /// </summary>
    private static void CleanupStagingDirectory(DirectoryInfo? stagingDirectory)
    {
        try
        {
            if (stagingDirectory is not null && stagingDirectory.Exists)
            {
                stagingDirectory.Delete(true);
            }
        }
        catch
        {
            // ignore cleanup errors
        }
    }

    /// <summary>
    /// Each column width is the longer of its header and its widest cell. For example, header
    /// "Size" (4) with cells "" and "12 KB" (5) gives width 5. Cells past the header count are
    /// ignored.
    /// </summary>
    private static string FormatTable(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> rows)
    {
        var orderedHeaders = headers.ToList();
        var rowsList = rows.Select(x => x.ToList()).ToList();
        var widths = new int[orderedHeaders.Count];
        for (var index = 0; index < orderedHeaders.Count; index++)
        {
            widths[index] = orderedHeaders[index].Length;
        }

        foreach (var row in rowsList)
        {
            for (var index = 0; index < row.Count && index < widths.Length; index++)
            {
                widths[index] = Math.Max(widths[index], row[index].Length);
            }
        }

        var result = new System.Text.StringBuilder();
        AppendRow(result, orderedHeaders, widths);
        AppendSeparator(result, widths);
        foreach (var row in rowsList)
        {
            AppendRow(result, row, widths);
        }

        return result.ToString();
    }

    /// <summary>
    /// Missing cells print as blanks. Each column is padded to its width plus two spaces, so
    /// columns stay aligned.
    /// </summary>
    private static void AppendRow(System.Text.StringBuilder builder, IReadOnlyList<string> values, IReadOnlyList<int> widths)
    {
        for (var index = 0; index < widths.Count; index++)
        {
            var value = index < values.Count ? values[index] : string.Empty;
            builder.Append(value.PadRight(widths[index] + 2));
        }

        builder.AppendLine();
    }

    /// <summary>
    /// Each dash run is followed by two spaces, matching the padding in AppendRow so the separator
    /// lines up under the headers.
    /// </summary>
    private static void AppendSeparator(System.Text.StringBuilder builder, IReadOnlyList<int> widths)
    {
        for (var index = 0; index < widths.Count; index++)
        {
            builder.Append(new string('-', widths[index])).Append("  ");
        }

        builder.AppendLine();
    }

    /// <summary>
    /// One row of the logged table. Every field is preformatted text.
    /// </summary>
    private sealed record ExtractionEntry(string Action, string EntryPath, string DestinationPath, string DestinationState, string Size);
}
