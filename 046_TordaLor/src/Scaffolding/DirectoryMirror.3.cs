/*
 * Mirrors every file under a source directory into a destination directory and logs a formatted
 * table of what it decided for each file. MirrorDirectory builds the entry list with
 * RetrieveFilesToCopy, logs it through ToStringTable, copies with CopyFromList, and then rewrites
 * a filesToCopy.txt marker in the destination. Whether that marker exists when the run starts
 * decides whether MD5 hashes are computed and any copy action is chosen. The static Log field is
 * shared, and the helpers also take it as a parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class DirectoryMirror
{
    private static readonly IFluentLog Log = typeof(DirectoryMirror).PrepareLogger();

    public static bool MirrorDirectory(this DirectoryInfo source, DirectoryInfo destination)
    {
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source));
        }

        if (destination == null)
        {
            throw new ArgumentNullException(nameof(destination));
        }

        // The destination must exist before the marker path is checked and before entries are
        // built relative to it.
        destination.Create();


        var destinationLogFile = new FileInfo(Path.Combine(destination.FullName, "filesToCopy.txt"));
        // If the marker file is absent, no hashes are computed and every entry is marked as a
        // skip.
        var hasFilesToCopy = destinationLogFile.Exists;

        var copyList = RetrieveFilesToCopy(source, destination, hasFilesToCopy);
        // Each row's cell order must match the header order below, because ToStringTable matches
        // them by index.
        var rows = copyList.Select(x => new[] { x.Action, x.RelativePath, x.Size, x.CreatedAt, x.ModifiedAt, x.SrcHash, x.DstHash });
        var header = ToStringTable(new[]
            {
                "Action", "Relative Path", "Size", "Created", "Modified", "Src Hash", "Dst Hash"
            }, 
            rows
        );
        Log.Info($"{nameof(MirrorDirectory)} copy from \"{source.FullName}\" to \"{destination.FullName}\"\n" + header);
        
        
        var hasFilesCopied = CopyFromList(copyList, Log);

        // The marker is written after copying, so the next run finds it and compares hashes.
        var timestamp = DateTimeOffset.Now.ToString("yyyy-MM-dd-HHmmss");
        DumpCopyListToFile(destinationLogFile, timestamp, Log);
        return hasFilesCopied;
    }

    private static IReadOnlyList<MirrorEntry> RetrieveFilesToCopy(DirectoryInfo source, DirectoryInfo dstDirectory, bool hasFilesToCopy)
    {
        var retval = new List<MirrorEntry>();
        foreach (var file in source.GetFilesSafe("*", SearchOption.AllDirectories))
        {
            // The relative path keeps the subfolder layout, so a file like sub\x.txt under the
            // source maps to sub\x.txt under the destination.
            var relativePath = Path.GetRelativePath(source.FullName, file.FullName);
            var dstFile = new FileInfo(Path.Combine(dstDirectory.FullName, relativePath));

            var size = ByteSize.FromBytes(file.Length).ToString();

            var shouldQueryHash = hasFilesToCopy;
            var srcHash = shouldQueryHash ? GetFileHash(file) : "<skipped>";
            var dstHash = !dstFile.Exists
                ? "<does not exist>"
                : shouldQueryHash
                    ? GetFileHash(dstFile)
                    : "<skipped>";
            // Entries are chosen in this order: no marker gives a skip, a missing destination
            // gives "Copy (New)", and a hash or length mismatch gives "Copy (Modified)". For
            // example, an equal length with different hashes is still copied.
            var action = !shouldQueryHash 
                ? "Skip (Not Modified)"
                : !dstFile.Exists
                    ? "Copy (New)"
                    : !string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase) || file.Length != dstFile.Length
                        ? "Copy (Modified)"
                        : "Skip (Not Modified)";

            // Timestamps use the invariant culture, so the logged table does not change with the
            // machine's locale.
            retval.Add(new MirrorEntry(file, dstFile, relativePath, size, file.CreationTime.ToString(CultureInfo.InvariantCulture), file.LastWriteTime.ToString(CultureInfo.InvariantCulture), srcHash, dstHash, action));
        }

        return retval;
    }

    private static bool CopyFromList(IEnumerable<MirrorEntry> list, IFluentLog log)
    {
        var hasAnyFilesMoved = false;
        // Only entries whose action starts with "copy" (case-insensitive) are copied here; entries
        // marked "Skip (Not Modified)" are passed over, so the return value is true
        // only when at least one copy entry exists.
        foreach (var file in list.Where(x => x.Action.StartsWith("copy", StringComparison.OrdinalIgnoreCase)))
        {
            // Creates any missing subfolder of a nested destination file before it is written.
            file.Destination.Directory.Create();
            if (log.IsDebugEnabled)
            {
                log.Debug($"Copy FROM {file.RelativePath}:\n\t{file.Source.FullName} TO \n\t{file.Destination.FullName}");
            }
            file.Source.CopyToUsingStreams(file.Destination.FullName);
            hasAnyFilesMoved = true;
        }

        return hasAnyFilesMoved;
    }

    /// <summary>
    /// Returns the MD5 of the file's contents as 32 hex characters with no dashes, or "-" if the
    /// file cannot be read. If both files fail to read, the two "-" values match, so only the
    /// length comparison can mark the entry for copying.
    /// </summary>
    private static string GetFileHash(FileInfo file)
    {
        try
        {
            using var md5 = MD5.Create();
            using var stream = file.OpenRead();
            return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
        }
        catch
        {
            return "-";
        }
    }

    private static string ToStringTable(IEnumerable<string> header, IEnumerable<IEnumerable<string>> table)
    {
        var headers = header.ToList();
        var rows = table.Select(x => x.ToList()).ToList();

        // Each column's width is the longest of its header and all its cells, with null treated as
        // length 0.
        var columnLengthMap = new int[headers.Count];
        for (var columnIndex = 0; columnIndex < headers.Count; columnIndex++)
        {
            columnLengthMap[columnIndex] = headers[columnIndex]?.Length ?? 0;
        }

        foreach (var row in rows)
        {
            // Cells beyond the header count are ignored, so they never widen or appear in the
            // table.
            for (var columnIndex = 0; columnIndex < headers.Count && columnIndex < row.Count; columnIndex++)
            {
                columnLengthMap[columnIndex] = Math.Max(columnLengthMap[columnIndex], row[columnIndex]?.Length ?? 0);
            }
        }
        
        var sb = new StringBuilder();
        for (var columnIndex = 0; columnIndex < headers.Count; columnIndex++)
        {
            var currentHeader = headers[columnIndex] ?? string.Empty;
            // Headers are left-aligned with two extra spaces, while the rows below use tab-pipe
            // separators, so the columns only line up roughly.
            sb.Append(currentHeader.PadRight(columnLengthMap[columnIndex] + 2));
        }

        sb.AppendLine();
        for (var columnIndex = 0; columnIndex < headers.Count; columnIndex++)
        {
            sb.Append(new string('-', columnLengthMap[columnIndex])).Append("\t|\t");
        }

        sb.AppendLine();
        foreach (var row in rows)
        {
            for (var columnIndex = 0; columnIndex < headers.Count; columnIndex++)
            {
                // A row shorter than the header gets empty cells, and null cells print as empty.
                var columnText = columnIndex >= row.Count ? string.Empty : row[columnIndex] ?? string.Empty;
                // The first column (Action) is left-aligned, and every later column is
                // right-aligned to its width.
                if (columnIndex == 0)
                {
                    sb.Append(columnText.PadRight(columnLengthMap[columnIndex] + 2));
                }
                else
                {
                    sb.Append(columnText.PadLeft(columnLengthMap[columnIndex])).Append("\t|\t");
                }
            }

            sb.AppendLine();
        }

        return sb.ToString();
    }

    private static void DumpCopyListToFile(FileInfo destinationLogFile, string content, IFluentLog log)
    {
        try
        {
            // A write failure is only logged as a warning, so the copy result returned by
            // MirrorDirectory is not affected.
            destinationLogFile.Directory.Create();
            File.WriteAllText(destinationLogFile.FullName, content);
            if (log.IsDebugEnabled)
            {
                log.Debug($"Copy list file saved to {destinationLogFile.FullName}:\n{content}");
            }
        }
        catch (Exception ex)
        {
            log.Warn($"Failed to save file list to {destinationLogFile.FullName}: {ex.Message}");
        }
    }

    /// <summary>
    /// Holds one file's source and target plus the preformatted strings shown in the table, and
    /// Action drives CopyFromList's filter.
    /// </summary>
    private record MirrorEntry(
        FileInfo Source,
        FileInfo Destination,
        string RelativePath,
        string Size,
        string CreatedAt,
        string ModifiedAt,
        string SrcHash,
        string DstHash,
        string Action);
}
