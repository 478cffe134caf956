/*
 * Mirrors a source directory tree into a destination, choosing files to copy by comparing MD5
 * hashes and lengths. MirrorDirectory checks for a marker file in the destination. When the marker
 * exists, CollectEntries hashes both sides; otherwise it skips hashing and gives every file the
 * same placeholder action. The entries are logged as a table built by FormatTable, then
 * CopyMarkedFiles copies those whose action has the copy prefix. WriteMarkerFile then stores the
 * current time in the marker, so later runs compare hashes, and the return value reports whether
 * any file was copied.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ByteSizeLib;
using TordaLor.Logging;
using Unity;
using Unity.Resolution;

namespace TordaLor.Scaffolding;

internal static partial class DirectoryMirror
{
    /// <summary>
    /// Shared logger for the summary table at info level and for the per-file debug messages.
    /// </summary>
    private static readonly IFluentLog Log = TypeExtensions.PrepareLogger(typeof(DirectoryMirror), null);

    public static bool MirrorDirectory(DirectoryInfo source, DirectoryInfo destination)
    {
        if (source == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(3075));
        }

        if (destination == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(3100));
        }

        // Create does nothing if the directory already exists; it runs first so the marker path
        // and the copy targets under destination resolve.
        destination.Create();

        var markerFile = new FileInfo(Path.Combine(destination.FullName, ResourceStrings.GetString(3112)));
        // Only the marker's presence decides whether hashes are computed; its content is never
        // read here.
        var markerExists = markerFile.Exists;
        var entries = CollectEntries(source, destination, markerExists);

        var headers = new[]
        {
            ResourceStrings.GetString(3996),
            ResourceStrings.GetString(3694),
            ResourceStrings.GetString(431),
            ResourceStrings.GetString(274),
            ResourceStrings.GetString(298),
            ResourceStrings.GetString(358),
            ResourceStrings.GetString(382)
        };
        var table = FormatTable(headers, entries.Select(x => new[] { x.Action, x.RelativePath, x.Size, x.CreatedAt, x.ModifiedAt, x.SrcHash, x.DstHash }));
        Log.Info($"{ResourceStrings.GetString(141)}{source.FullName}{ResourceStrings.GetString(7319)}{destination.FullName}{ResourceStrings.GetString(7348)}" + table);

        // The marker is written after copying, even when nothing was copied, and a failed write
        // only logs a warning, so the returned result is unaffected.
        var result = CopyMarkedFiles(entries, Log);
        var timestamp = DateTimeOffset.Now.ToString(ResourceStrings.GetString(7364));
        WriteMarkerFile(markerFile, timestamp, Log);
        return result;
    }

    /// <summary>
    /// Walks every file under source recursively and pairs it with the same relative path under
    /// destination, e.g. src/a/b.txt maps to dst/a/b.txt; when compareHashes is false, no file is
    /// opened for hashing.
    /// </summary>
    private static IReadOnlyList<MirrorEntry> CollectEntries(DirectoryInfo source, DirectoryInfo destination, bool compareHashes)
    {
        var result = new List<MirrorEntry>();
        var files = DirectoryInfoExtensions.GetFilesSafe(source, ResourceStrings.GetString(7243), SearchOption.AllDirectories);
        foreach (var file in files)
        {
            var relativePath = Path.GetRelativePath(source.FullName, file.FullName);
            var destinationFile = new FileInfo(Path.Combine(destination.FullName, relativePath));
            var size = ByteSize.FromBytes(file.Length).ToString();

            var srcHash = compareHashes ? ComputeFileHash(file) : ResourceStrings.GetString(7277);
            string dstHash;
            if (!destinationFile.Exists)
            {
                dstHash = ResourceStrings.GetString(7266);
            }
            else
            {
                dstHash = compareHashes ? ComputeFileHash(destinationFile) : ResourceStrings.GetString(7277);
            }

            string action;
            if (!compareHashes)
            {
                action = ResourceStrings.GetString(8074);
            }
            else if (!destinationFile.Exists)
            {
                action = ResourceStrings.GetString(8094);
            }
            else
            {
                // Hashes are hex strings compared ignoring case, and a length difference also
                // selects the differing action, so two files that both returned the hash failure
                // string still count as different when their sizes differ.
                var hashesDiffer = !string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase);
                action = hashesDiffer || file.Length != destinationFile.Length
                    ? ResourceStrings.GetString(8153)
                    : ResourceStrings.GetString(8098);
            }

            result.Add(new MirrorEntry(
                file,
                destinationFile,
                relativePath,
                size,
                file.CreationTime.ToString(CultureInfo.InvariantCulture),
                file.LastWriteTime.ToString(CultureInfo.InvariantCulture),
                srcHash,
                dstHash,
                action));
        }

        return result;
    }

    private static bool CopyMarkedFiles(IEnumerable<MirrorEntry> entries, IFluentLog log)
    {
        var copied = false;
        // Only entries whose action starts with the resource prefix, matched ignoring case, are
        // copied; which action strings qualify depends on those resource values.
        foreach (var entry in entries.Where(x => x.Action.StartsWith(ResourceStrings.GetString(4049), StringComparison.OrdinalIgnoreCase)))
        {
            // Subdirectories are created per file because relative paths may be nested below
            // folders that do not exist yet in the destination.
            entry.Destination.Directory.Create();
            if (log.IsDebugEnabled)
            {
                log.Debug($"{ResourceStrings.GetString(7861)}{entry.RelativePath}{ResourceStrings.GetString(7886)}{entry.Source.FullName}{ResourceStrings.GetString(7878)}{entry.Destination.FullName}");
            }

            FileInfoExtensions.CopyToUsingStreams(entry.Source, entry.Destination.FullName, true, 81920);
            copied = true;
        }

        return copied;
    }

    /// <summary>
    /// Returns the MD5 digest as BitConverter hex text with occurrences of a resource string
    /// removed; any exception while opening or reading the file returns that same string instead of
    /// throwing.
    /// </summary>
    private static string ComputeFileHash(FileInfo file)
    {
        try
        {
            using var md5 = MD5.Create();
            using var stream = file.OpenRead();
            return BitConverter.ToString(md5.ComputeHash(stream)).Replace(ResourceStrings.GetString(7729), string.Empty);
        }
        catch
        {
            return ResourceStrings.GetString(7729);
        }
    }

    /// <summary>
    /// Builds a fixed-width text table where each column is as wide as its longest header or cell,
    /// e.g. a 4-character header with cells of 6 and 3 characters gives width 6.
    /// </summary>
    private static string FormatTable(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> rows)
    {
        var headerList = headers.ToList();
        var rowList = rows.Select(x => x.ToList()).ToList();

        var widths = new int[headerList.Count];
        for (var i = 0; i < headerList.Count; i++)
        {
            widths[i] = headerList[i]?.Length ?? 0;
        }

        foreach (var row in rowList)
        {
            // Cells beyond the header count are ignored, and short rows are filled with empty
            // strings when printed.
            for (var i = 0; i < headerList.Count && i < row.Count; i++)
            {
                widths[i] = Math.Max(widths[i], row[i]?.Length ?? 0);
            }
        }

        var builder = new StringBuilder();
        for (var i = 0; i < headerList.Count; i++)
        {
            var header = headerList[i] ?? string.Empty;
            builder.Append(header.PadRight(widths[i] + 2));
        }

        builder.AppendLine();
        for (var i = 0; i < headerList.Count; i++)
        {
            builder.Append(new string('-', widths[i])).Append(ResourceStrings.GetString(7769));
        }

        builder.AppendLine();
        foreach (var row in rowList)
        {
            for (var i = 0; i < headerList.Count; i++)
            {
                var value = i < row.Count ? row[i] ?? string.Empty : string.Empty;
                // The first column is left-aligned and padded by two extra spaces like its header;
                // the rest are right-aligned to their width and followed by a separator.
                if (i == 0)
                {
                    builder.Append(value.PadRight(widths[i] + 2));
                }
                else
                {
                    builder.Append(value.PadLeft(widths[i])).Append(ResourceStrings.GetString(7769));
                }
            }

            builder.AppendLine();
        }

        return builder.ToString();
    }

    /// <summary>
    /// Creates the parent directory and overwrites the file with content; every exception is caught
    /// and logged as a warning, so this step never throws.
    /// </summary>
    private static void WriteMarkerFile(FileInfo file, string content, IFluentLog log)
    {
        try
        {
            file.Directory.Create();
            File.WriteAllText(file.FullName, content);
            if (log.IsDebugEnabled)
            {
                log.Debug($"{ResourceStrings.GetString(4226)}{file.FullName}{ResourceStrings.GetString(4149)}{content}{ResourceStrings.GetString(5694)}");
            }
        }
        catch (Exception e)
        {
            log.Warn(ResourceStrings.GetString(5680) + file.FullName + ResourceStrings.GetString(25048) + e.Message);
        }
    }
}
