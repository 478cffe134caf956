/*
 * Unpacks a zip archive into a destination folder, either on top of what is already there
 * (MirrorArchive) or by replacing the folder as a whole (TryMirrorArchive). Both paths check the
 * arguments, open the archive and reject rooted or '..' entry paths before any entry is written.
 * They then log a padded text table of per-entry actions and copy each entry to disk. The
 * replacing path extracts into a dot-prefixed sibling staging folder and adds a marker file there.
 * It then deletes the old folder and moves the staging folder into its place, wiping the staging
 * folder if any step fails.
 */
using System.IO.Compression;
using System.Text;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class ArchiveMirror
{
    /// <summary>
    /// File name written into each replaced folder and matched case-insensitively, so it is left
    /// out of the Keep rows of later reports.
    /// </summary>
    private const string ReplacingMarker = ".mirrored-archive";
    private static readonly IFluentLog Log = typeof(ArchiveMirror).PrepareLogger();

    /// <summary>
    /// Extracts over existing content: files the archive does not name stay, and files at matching
    /// paths are overwritten.
    /// </summary>
    public static void MirrorArchive(FileInfo sourceArchive, DirectoryInfo destinationDir)
    {
        ValidateInput(sourceArchive, destinationDir);
        
        // Created before the archive is opened, so the folder exists even when entry validation
        // later throws.
        destinationDir.Create();
        using var archive = ZipFile.OpenRead(sourceArchive.FullName);
        var entries = ValidateArchiveEntries(archive);

        // The report is built before extraction, so New file and Rewrite reflect the folder's
        // state prior to this call.
        Log.Info(BuildExtractionReport("Extracted archive", sourceArchive, destinationDir, BuildEntityBeforeExtractionReport(destinationDir, entries)));
        
        ExtractArchive(destinationDir, entries);
    }

    /// <summary>
    /// Returns true once the folder has been swapped; failures surface as exceptions after the
    /// staging folder is removed. The old folder is deleted only after extraction into staging has
    /// fully succeeded.
    /// </summary>
    public static bool TryMirrorArchive(FileInfo sourceArchive, DirectoryInfo destinationDir)
    {
        ValidateInput(sourceArchive, destinationDir);
        
        // The staging folder is a sibling of the destination, so the parent must exist before it
        // can be created.
        if (destinationDir.Parent is { } destinationParentDir)
        {
            destinationParentDir.Create();
        }
        var temporaryDestinationDir = GetTemporaryStagingDirectory(destinationDir, "stage");
        var dirContentIsReplaced = false;
        try
        {
            // The using block closes the archive before the folder swap starts.
            using (var archive = ZipFile.OpenRead(sourceArchive.FullName))
            {
                var entries = ValidateArchiveEntries(archive);
                // Lists the archive entries against the current destination, then every existing
                // item as Keep.
                Log.Info(BuildExtractionReport("Updated folder with archive", sourceArchive, destinationDir, BuildEntityReportAfterExtraction(destinationDir, entries)));

                temporaryDestinationDir.Create();
                ExtractArchive(temporaryDestinationDir, entries);
                AddMarker(temporaryDestinationDir, sourceArchive);
            }

            // MoveTo needs the target path to be absent, so the old folder is removed first.
            if (destinationDir.Exists)
            {
                destinationDir.Delete(true);
            }

            temporaryDestinationDir.MoveTo(destinationDir.FullName);
            // Set only after the move, so the finally block wipes staging on any earlier
            // exception.
            dirContentIsReplaced = true;
        }
        finally
        {
            if (!dirContentIsReplaced)
            {
                WipeDirectory(temporaryDestinationDir);
            }
        }

        return dirContentIsReplaced;
    }

    /// <summary>
    /// Every entry is checked before any file is written, so one bad path aborts the whole run.
    /// </summary>
    private static IReadOnlyList<ZipArchiveEntry> ValidateArchiveEntries(ZipArchive zipArchive)
    {
        var validatedEntries = new List<ZipArchiveEntry>();

        foreach (var zipArchiveEntry in zipArchive.Entries)
        {
            ValidateZipEntryPath(zipArchiveEntry.FullName);
            validatedEntries.Add(zipArchiveEntry);
        }

        return validatedEntries;
    }
    
    private static IReadOnlyList<MirrorEntry> BuildEntityBeforeExtractionReport(DirectoryInfo rootDir, IReadOnlyList<ZipArchiveEntry> entriesToExtract)
    {
        var result = new List<MirrorEntry>();
        foreach (var zipArchiveEntry in entriesToExtract)
        {
            // GetFullPath normalises separators and '.' segments; '..' was already rejected during
            // validation.
            var destinationPath = Path.GetFullPath(Path.Combine(rootDir.FullName, zipArchiveEntry.FullName));
            var destinationState = File.Exists(destinationPath)
                ? "file"
                : Directory.Exists(destinationPath)
                    ? "dir"
                    : "none";
            // Example: "img/" gives Create folder, "a.txt" with nothing on disk gives New file,
            // and "a.txt" over an existing file or folder gives Rewrite.
            result.Add(new(
                zipArchiveEntry.FullName.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) || zipArchiveEntry.FullName.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal) ? "Create folder"
                : destinationState == "none" ? "New file"
                : "Rewrite",
                zipArchiveEntry.FullName,
                destinationPath,
                destinationState,
                GetEntrySize(zipArchiveEntry)));
        }

        return result;
    }

    /// <summary>
    /// Appends a Keep row for each existing item, found recursively. Example: root /data/site with
    /// /data/site/css/a.css gives entry path "css/a.css".
    /// </summary>
    private static IReadOnlyList<MirrorEntry> BuildEntityReportAfterExtraction(DirectoryInfo rootDir, IReadOnlyList<ZipArchiveEntry> entriesToExtract)
    {
        var report = BuildEntityBeforeExtractionReport(rootDir, entriesToExtract).ToList();

        // A missing destination yields no Keep rows instead of throwing.
        var destinationEntries = !rootDir.Exists ? Array.Empty<FileSystemInfo>() : rootDir.GetFileSystemInfos("*", System.IO.SearchOption.AllDirectories);
        for (var index = 0; index < destinationEntries.Length; index++)
        {
            var destinationEntry = destinationEntries[index];
            if (IsMirroringArchive(destinationEntry))
            {
                continue;
            }
            var relativePath = Path.GetRelativePath(rootDir.FullName, destinationEntry.FullName);
            report.Add(new MirrorEntry(
                "Keep",
                relativePath,
                destinationEntry.FullName,
                destinationEntry is FileInfo ? $"file ({ByteSize.FromBytes(((FileInfo) destinationEntry).Length)})" : "dir",
                destinationEntry is FileInfo ? ByteSize.FromBytes(((FileInfo) destinationEntry).Length).ToString() : string.Empty
            ));
        }

        return report;
    }

    private static void ExtractArchive(DirectoryInfo rootDir, IReadOnlyList<ZipArchiveEntry> extractedEntries)
    {
        foreach (var zipArchiveEntry in extractedEntries)
        {
            var destinationPath = Path.GetFullPath(Path.Combine(rootDir.FullName, zipArchiveEntry.FullName));
            if (IsDirectory(zipArchiveEntry.FullName))
            {
                Directory.CreateDirectory(destinationPath);
                continue;
            }

            // GetDirectoryName returns null for a root path; the root folder is used then.
            var destinationParentPath = Path.GetDirectoryName(destinationPath) ?? rootDir.FullName;
            Directory.CreateDirectory(destinationParentPath);
            using var sourceStream = zipArchiveEntry.Open();
            // FileMode.Create truncates an existing file, so rewritten files hold only the
            // archive's bytes.
            using var destinationStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            sourceStream.CopyTo(destinationStream);
        }

    }

    /// <summary>
    /// Zip directory entries end with a separator. Both the platform separator and the alternate
    /// one are accepted, so "img/" counts on Windows and Unix.
    /// </summary>
    private static bool IsDirectory(string path)
    {
        return path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) || path.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal);
    }

    private static string GetEntrySize(ZipArchiveEntry zipArchiveEntry)
    {
        if (IsDirectory(zipArchiveEntry.FullName))
        {
            return string.Empty;
        }

        // Directories and zero-length files get an empty size cell; other sizes become readable
        // text via ByteSize.
        return zipArchiveEntry.Length <= 0 ? string.Empty : ByteSize.FromBytes(zipArchiveEntry.Length).ToString();
    }

    /// <summary>
    /// Example: /data/site with tag "stage" gives /data/.site.&lt;32 hex digits&gt;.stage. Throws
    /// when the folder has no parent.
    /// </summary>
    private static DirectoryInfo GetTemporaryStagingDirectory(DirectoryInfo baseDirectory, string tag)
    {
        var parentDirectory = baseDirectory.Parent;
        if (parentDirectory is null)
        {
            throw new InvalidOperationException("Can't get temporary directory for " + baseDirectory.FullName + " - parent is not set");
        }

        var parent = parentDirectory.FullName;
        var result = new DirectoryInfo(Path.Combine(parent, $".{baseDirectory.Name}.{Guid.NewGuid():N}.{tag}"));
        // A fresh GUID makes a clash unlikely; a leftover folder with that name is removed anyway.
        if (result.Exists)
        {
            result.Delete(true);
        }
        return result;
    }

    /// <summary>
    /// An archive that does not exist fails here before the destination is touched.
    /// </summary>
    private static void ValidateInput(FileInfo sourceArchive, DirectoryInfo destinationDir)
    {
        if (sourceArchive is null)
        {
            throw new ArgumentNullException(nameof(sourceArchive));
        }

        if (destinationDir is null)
        {
            throw new ArgumentNullException(nameof(destinationDir));
        }

        if (!sourceArchive.Exists)
        {
            throw new FileNotFoundException("Archive not found", sourceArchive.FullName);
        }

        if (string.IsNullOrWhiteSpace(destinationDir.FullName))
        {
            throw new ArgumentException("Destination directory is not specified", nameof(destinationDir));
        }
    }

    /// <summary>
    /// Empty or whitespace names are skipped. Rooted paths and any '..' segment throw
    /// InvalidDataException.
    /// </summary>
    private static void ValidateZipEntryPath(string? entryPath)
    {
        if (string.IsNullOrWhiteSpace(entryPath)) return;

        if (Path.IsPathRooted(entryPath))
        {
            throw new InvalidDataException(string.Concat("Detected zip entry with unsafe path: ", entryPath, " (path is rooted)"));
        }

        // Both slash kinds become the platform separator, and empty segments are dropped. Example:
        // "a//../b" splits into [a, .., b] and throws.
        var parts = entryPath.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
        for (var index = 0; index < parts.Length; index++)
        {
            if (parts[index] != "..")
            {
                continue;
            }

            throw new InvalidDataException(string.Concat("Detected zip entry with unsafe path: ", entryPath, " (path is relative)"));
        }
    }

    private static bool IsMirroringArchive(FileSystemInfo fileSystemInfo)
    {
        return string.Equals(fileSystemInfo.Name, ReplacingMarker, StringComparison.OrdinalIgnoreCase);
    }

    private static void AddMarker(DirectoryInfo rootDir, FileInfo e)
    {
        var markerFile = Path.Combine(rootDir.FullName, ReplacingMarker);
        File.WriteAllText(markerFile, "Mirrored by archive");
        // The guard skips building the message string when debug output is off.
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Directory is marked as being mirrored by " + e.FullName + " -> " + markerFile);
        }
    }

    /// <summary>
    /// Best-effort cleanup: errors are swallowed so they cannot replace the exception that
    /// triggered the finally block.
    /// </summary>
    private static void WipeDirectory(DirectoryInfo? directoryInfo)
    {
        try
        {
            if (directoryInfo is null)
            {
                return;
            }
                
            if (directoryInfo.Exists)
            {
                directoryInfo.Delete(true);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// The header names the archive and folder, and the five columns follow the MirrorEntry field
    /// order.
    /// </summary>
    private static string BuildExtractionReport(string message, FileInfo sourceArchive, DirectoryInfo destinationDir, IReadOnlyList<MirrorEntry> entries)
    {
        var header = $"{message} {sourceArchive.FullName} into folder {destinationDir.FullName}{Environment.NewLine}";
        var columns = new[] {nameof(MirrorEntry.Action), nameof(MirrorEntry.EntryPath), nameof(MirrorEntry.DestinationPath), nameof(MirrorEntry.DestinationState), nameof(MirrorEntry.Size)};
        return header + FormatTable(columns, entries.Select(x => new[] {x.Action, x.EntryPath, x.DestinationPath, x.DestinationState, x.Size}));
    }

    /// <summary>
    /// Each column width is the longest of its header and cells. Rows longer than the header are
    /// cut to the header's column count.
    /// </summary>
    private static string FormatTable(IEnumerable<string> columns, IEnumerable<IEnumerable<string>> rows)
    {
        var headerLine = columns.ToList();
        var lines = rows.Select(x => x.ToList()).ToList();

        var colSize = new int[headerLine.Count];
        for (var i = 0; i < headerLine.Count; i++)
        {
            colSize[i] = headerLine[i].Length;
        }

        foreach (var line in lines)
        {
            for (var i = 0; i < line.Count && i < colSize.Length; i++)
            {
                colSize[i] = Math.Max(colSize[i], line[i].Length);
            }
        }

        var stringBuilder = new StringBuilder();

        PrintReportLine(stringBuilder, headerLine, colSize);
        PrintReportTop(stringBuilder, colSize);
        foreach (var line in lines)
        {
            PrintReportLine(stringBuilder, line, colSize);
        }

        return stringBuilder.ToString();
    }

    private static void PrintReportLine(StringBuilder stringBuilder, IReadOnlyList<string> line, IReadOnlyList<int> colSize)
    {
        for (var i = 0; i < colSize.Count; i++)
        {
            var value = i < line.Count ? line[i] : string.Empty;
            // Cells are padded to width plus two. Example: widths [13, 8] turn "Action" into 15
            // characters and "a.txt" into 10.
            stringBuilder.Append(value.PadRight(colSize[i] + 2));
        }

        stringBuilder.AppendLine();
    }

    private static void PrintReportTop(StringBuilder stringBuilder, IReadOnlyList<int> colSize)
    {
        for (var i = 0; i < colSize.Count; i++)
        {
            // The separator row prints each column's dashes followed by " + ", so its columns line
            // up with header and cells only roughly.
            stringBuilder.Append(new string('-', colSize[i])).Append(" + ");
        }

        stringBuilder.AppendLine();
    }

    /// <summary>
    /// One report row; every field is preformatted text.
    /// </summary>
    private sealed record MirrorEntry(string Action, string EntryPath, string DestinationPath, string DestinationState, string Size);
}
