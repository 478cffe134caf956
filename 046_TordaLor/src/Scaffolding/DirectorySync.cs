/*
 * Mirrors every file under a source directory tree into a destination directory, copying the files
 * whose computed action marks them for transfer. SyncDirectories creates the destination and
 * checks whether an info file already exists there. It then builds one FileSyncEntry per source
 * file through EnumerateSourceFiles and logs those entries as a padded text table from
 * InlineTable. Finally it hands the entries to TransferChangedFiles and stamps the info file with
 * the current time. Whether the info file existed decides if MD5 hashes are computed at all, so
 * the first sync against a destination skips hashing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class DirectorySync
{
    private static readonly IFluentLog Log = typeof(DirectorySync).PrepareLogger();

    private static readonly string DestinationInfoFile = StringLookup.Lookup(113);
    private static readonly string DateFormat = StringLookup.Lookup(7218);
    private static readonly string EmptyHash = StringLookup.Lookup(7507);
    private static readonly string NoFileHash = StringLookup.Lookup(7501);
    private static readonly string NoSyncInfo = StringLookup.Lookup(7492);
    private static readonly string DestinationMissing = StringLookup.Lookup(7534);
    private static readonly string CopyRequired = StringLookup.Lookup(5911);
    private static readonly string CopyNotNecessary = StringLookup.Lookup(5727);
    private static readonly string TransferRequired = StringLookup.Lookup(6449);

    /// <summary>
    /// Returns true when at least one file was copied. Both arguments must be non-null, and the
    /// destination is created first so the info-file check and later copies have a parent
    /// directory.
    /// </summary>
    public static bool SyncDirectories([NotNull] this DirectoryInfo source, [NotNull] DirectoryInfo destination)
    {
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source));
        }

        if (destination == null)
        {
            throw new ArgumentNullException(nameof(destination));
        }

        destination.Create();
        var infoFile = new FileInfo(Path.Combine(destination.FullName, DestinationInfoFile));
        var destinationInfoExists = infoFile.Exists;

        // Entries are built once as a list, so the logged table and the transfer step see the same
        // snapshot and no file is hashed twice.
        var entries = EnumerateSourceFiles(source, destination, destinationInfoExists);

        var header = new[]
        {
            StringLookup.Lookup(105), StringLookup.Lookup(100), StringLookup.Lookup(99), StringLookup.Lookup(277),
            StringLookup.Lookup(7891), StringLookup.Lookup(7882), StringLookup.Lookup(7921)
        };
        var text = InlineTable(header, entries.Select(x => new[] {x.Action, x.RelativePath, x.Size, x.CreatedAt, x.ModifiedAt, x.SrcHash, x.DstHash}));
        Log.Info($"[InMemoryFileProvider] Destination: {source.FullName} -> Source {destination.FullName}\n" + text);

        var transferred = TransferChangedFiles(entries, Log);
        // The info file is written only after the copies, so its presence on the next call turns
        // on hash comparison; a failed write is only logged by WriteTextToFile and does not change
        // the returned result.
        var now = DateTimeOffset.Now.ToString(DateFormat);
        WriteTextToFile(infoFile, now, Log);
        return transferred;
    }

    private static IReadOnlyList<FileSyncEntry> EnumerateSourceFiles(DirectoryInfo source, DirectoryInfo destination, bool destinationInfoExists)
    {
        var details = new List<FileSyncEntry>();
        var srcFiles = source.GetFilesSafe("*", SearchOption.AllDirectories);
        for (var i = 0; i < srcFiles.Length; i++)
        {
            var srcFile = srcFiles[i];
            var relativePath = Path.GetRelativePath(source.FullName, srcFile.FullName);
            var size = ByteSize.FromBytes(srcFile.Length);
            var dstFile = new FileInfo(Path.Combine(destination.FullName, relativePath));
            // Without the info file both hashes are placeholders rather than MD5, which avoids
            // reading every file; a destination file that does not exist always gets the no-file
            // placeholder.
            var srcHash = destinationInfoExists
                ? ComputeMd5(srcFile)
                : EmptyHash;
            var dstHash = dstFile.Exists
                ? destinationInfoExists
                    ? ComputeMd5(dstFile)
                    : EmptyHash
                : NoFileHash;
            // The action is picked in order: no info file, then destination missing, then a hash
            // mismatch (case-insensitive) or length mismatch, else not necessary. Because an
            // unreadable file hashes to "-", two unreadable files compare equal and only a length
            // difference yields CopyRequired.
            var requireCopy = !destinationInfoExists
                ? NoSyncInfo
                : !dstFile.Exists
                    ? DestinationMissing
                    : !string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase) || srcFile.Length != dstFile.Length
                        ? CopyRequired
                        : CopyNotNecessary;
            details.Add(new FileSyncEntry(srcFile, dstFile, relativePath, size.ToString(), srcFile.CreationTime.ToString(CultureInfo.InvariantCulture), srcFile.LastWriteTime.ToString(CultureInfo.InvariantCulture), srcHash, dstHash, requireCopy));
        }

        return details;
    }

    /// <summary>
    /// Each column's width is the longest of its header and cells, with nulls counted as empty.
    /// Cells past the header count are ignored and short rows get blanks. Example: header "Size"
    /// (4) and cell "10 KB" (5) give width 5, so the header prints as "Size" padded to 7
    /// characters. Data rows left-align the first column and right-align the rest.
    /// </summary>
    private static string InlineTable(IEnumerable<string> header, IEnumerable<IEnumerable<string>> rows)
    {
        var headerList = header.ToList();
        var table = rows.Select(x => x.ToList()).ToList();
        var widths = new int[headerList.Count];
        for (var i = 0; i < headerList.Count; i++)
        {
            widths[i] = headerList[i]?.Length ?? 0;
        }

        foreach (var row in table)
        for (var i = 0; i < headerList.Count && i < row.Count; i++)
        {
            widths[i] = Math.Max(widths[i], row[i]?.Length ?? 0);
        }

        var result = new StringBuilder();

        for (var i = 0; i < headerList.Count; i++)
        {
            var val = headerList[i] ?? string.Empty;
            result.Append(val.PadRight(widths[i] + 2));
        }

        result.AppendLine();

        for (var i = 0; i < headerList.Count; i++)
        {
            result.Append(new string('-', widths[i])).Append(' ');
        }

        result.AppendLine();

        foreach (var row in table)
        {
            for (var i = 0; i < headerList.Count; i++)
            {
                var val = i >= row.Count ? string.Empty : row[i] ?? string.Empty;
                if (i == 0)
                {
                    result.Append(val.PadRight(widths[i] + 2));
                }
                else
                {
                    result.Append(val.PadLeft(widths[i])).Append(' ');
                }
            }

            result.AppendLine();
        }

        return result.ToString();
    }

    /// <summary>
    /// One source file's sync row; the string fields are already formatted for the log table, and
    /// Action decides whether TransferChangedFiles copies it.
    /// </summary>
    private record FileSyncEntry(FileInfo Source, FileInfo Destination, string RelativePath, string Size, string CreatedAt, string ModifiedAt, string SrcHash, string DstHash, string Action);

    private static bool TransferChangedFiles(IEnumerable<FileSyncEntry> files, IFluentLog log)
    {
        var transferred = false;
        // Only entries whose Action begins with the TransferRequired text, compared
        // case-insensitively, are copied. The parent directory is created first because a relative
        // path can include subfolders. Existing destination files are overwritten.
        foreach (var file in files.Where(x => x.Action.StartsWith(TransferRequired, StringComparison.OrdinalIgnoreCase)))
        {
            file.Destination.Directory.Create();
            if (log.IsDebugEnabled)
            {
                log.Debug($"[InMemoryFileProvider] Copying file {file.RelativePath}\nsrc: {file.Source.FullName}\ndst: {file.Destination.FullName}");
            }

            file.Source.CopyToUsingStreams(file.Destination.FullName, true);

            transferred = true;
        }

        return transferred;
    }

    private static string ComputeMd5(FileInfo filename)
    {
        try
        {
            using var md5 = MD5.Create();
            using var stream = filename.OpenRead();
            var hash = md5.ComputeHash(stream);
            // BitConverter gives dash-separated pairs such as "0A-1F"; removing the dashes leaves
            // a 32-character hex string for the 16-byte digest.
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }
        catch
        {
            // Any failure opening or reading the file yields "-" instead of an exception, so one
            // unreadable file does not abort the enumeration.
            return "-";
        }
    }

    /// <summary>
    /// Errors are caught and logged as a warning, so a failed write never throws out of
    /// SyncDirectories.
    /// </summary>
    private static void WriteTextToFile(FileInfo filename, string data, IFluentLog log)
    {
        try
        {
            filename.Directory.Create();
            File.WriteAllText(filename.FullName, data);

            if (log.IsDebugEnabled)
            {
                log.Debug($"[InMemoryFileProvider] Saved file {filename.FullName} with data ```{data}```");
            }
        }
        catch (Exception ex)
        {
            log.Warn("[InMemoryFileProvider] Error writing flush status to " + filename.FullName + " - " + ex.Message);
        }
    }
}
