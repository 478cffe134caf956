/*
 * Mirrors a source directory tree into a destination and reports whether any file was copied.
 * MirrorDirectory checks for a marker file "updation-info.txt" in the destination. Without it,
 * every listed source file is marked "CopyMissing" and no hashes are computed. With it, MD5 hashes
 * and lengths decide per file whether it is "MISSING", "DIFFERS" or "SKIP". The plan is logged as
 * an aligned table, every non-skipped entry is copied, and the marker is then rewritten with the
 * current time, so the next run compares contents.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ByteSizeLib;
using TordaLor.Logging;
namespace TordaLor.Scaffolding;

internal static class DirectoryMirror
{
    /// <summary>
    /// One planned row. Besides the two FileInfo handles, every field is a preformatted string, so
    /// the same values can go straight into the log table.
    /// </summary>
    private record CopyEntry(
        FileInfo Source,
        FileInfo Destination,
        string RelativePath,
        string Size,
        string CreatedAt,
        string ModifiedAt,
        string SrcHash,
        string DstHash,
        string Action);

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
        
        // The destination must exist before the marker path under it is checked, and before copies
        // and the marker write target it.
        destination.Create();

        var tempInfo = new FileInfo(Path.Combine(destination.FullName, "updation-info.txt"));
        // Existence is captured before the marker is rewritten at the end. On a first run every
        // file is therefore copied, even ones already present and identical.
        var tempInfoExists = tempInfo.Exists;
        var files = CollectFilesInfo(source, destination, tempInfoExists);

        var logHeader = new[] { "Action", "RelativePath", "Size", "CreatedAt", "ModifiedAt", "SrcHash", "DstHash" };
        var output = PrintBeauty(logHeader, files.Select(x => new[] { x.Action, x.RelativePath, x.Size, x.CreatedAt, x.ModifiedAt, x.SrcHash, x.DstHash }));
        
        Log.Info($"[INFO] Copying folder from {source.FullName} ==> {destination.FullName}\n{output}");
        
        var result = CopyMissingFiles(files, Log);

        // The "O" round-trip format gives an ISO 8601 timestamp with its UTC offset.
        var updateTime = DateTimeOffset.Now.ToString("O");
        // The marker is rewritten even when nothing was copied. A failure here is only warned
        // about, so the copy result is still returned.
        PrepareTempFileWithLog(tempInfo, updateTime, Log);
        
        return result;
    }

    /// <summary>
    /// analyzeContent is true only when the marker existed. When it is false, both hashes stay
    /// "N/A" and every action is "CopyMissing".
    /// </summary>
    private static IReadOnlyList<CopyEntry> CollectFilesInfo(DirectoryInfo source, DirectoryInfo destination, bool analyzeContent)
    {
        var items = new List<CopyEntry>();

        var srcFiles = source.GetFilesSafe("*.*", SearchOption.AllDirectories);
        for (var idx = 0; idx < srcFiles.Length; idx++)
        {
            var file = srcFiles[idx];
            var size = ByteSize.FromBytes(file.Length);

            var relativePath = Path.GetRelativePath(source.FullName, file.FullName);
            var dstFile = new FileInfo(Path.Combine(destination.FullName, relativePath));

            var sizeString = size.ToString();
            var srcHash = analyzeContent ? ComputeMd5(file) : "N/A";
            string dstHash;
            if (!dstFile.Exists)
            {
                dstHash = "N/A";
            }
            else
            {
                dstHash = analyzeContent ? ComputeMd5(dstFile) : "N/A";
            }

            string action;
            if (!analyzeContent)
            {
                action = "CopyMissing";
            }
            else if (!dstFile.Exists)
            {
                action = "MISSING";
            }
            else if (!string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase) || file.Length != dstFile.Length)
            {
                action = "DIFFERS";
            }
            else
            {
                action = "SKIP";
            }

            items.Add(new CopyEntry(
                Source: file,
                Destination: dstFile,
                RelativePath: relativePath,
                Size: sizeString,
                CreatedAt: file.CreationTime.ToString(CultureInfo.InvariantCulture),
                ModifiedAt: file.LastWriteTime.ToString(CultureInfo.InvariantCulture),
                SrcHash: srcHash,
                DstHash: dstHash,
                Action: action));
        }

        return items;
    }

    private static bool CopyMissingFiles(IEnumerable<CopyEntry> files, IFluentLog log)
    {
        var updated = false;
        // Every action except "SKIP", ignoring case, is copied. That covers "CopyMissing", which
        // is set only when no marker file existed, as well as "MISSING" and "DIFFERS"; "SKIP"
        // rows are logged but never copied.
        foreach (var copyItem in files.Where(x => !string.Equals(x.Action, "SKIP", StringComparison.OrdinalIgnoreCase)))
        {
            // Relative paths can point into subfolders that don't exist yet in the destination, so
            // the parent folder is created first.
            copyItem.Destination.Directory!.Create();
            if (log.IsDebugEnabled)
            {
                log.Debug($"Copying: {copyItem.RelativePath}\n Source: {copyItem.Source.FullName}\n Destination: {copyItem.Destination.FullName}");
                
            }
            // Existing destination files are overwritten (true), using an 81920-byte buffer.
            copyItem.Source.CopyToUsingStreams(copyItem.Destination.FullName, true, 81920);
            updated = true;
        }

        return updated;
    }

    /// <summary>
    /// Returns the digest as uppercase hex without dashes, 32 characters for MD5. Any exception,
    /// for example when the file can't be opened, yields "-" instead of propagating.
    /// </summary>
    private static string ComputeMd5(FileInfo file)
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

    /// <summary>
    /// Builds a fixed-width text table. Each column is as wide as its longest header or cell. For
    /// example, header "Size" (4) with cell "1.5 KB" (6) gives width 6.
    /// </summary>
    private static string PrintBeauty(IEnumerable<string> header, IEnumerable<IEnumerable<string>> items)
    {
        var lineHeader = header.ToList();
        var reportItems = items.Select(x => x.ToList()).ToList();
        var widths = new int[lineHeader.Count];
        for (var idx = 0; idx < lineHeader.Count; idx++)
        {
            widths[idx] = lineHeader[idx]?.Length ?? 0;
        }

        foreach (var reportItem in reportItems)
        {
            // Cells beyond the header count are ignored, so extra row values never widen or add
            // columns.
            for (var idx = 0; idx < lineHeader.Count && idx < reportItem.Count; idx++)
            {
                widths[idx] = Math.Max(widths[idx], reportItem[idx]?.Length ?? 0);
            }
        }

        var builder = new System.Text.StringBuilder();

        for (var idx = 0; idx < lineHeader.Count; idx++)
        {
            var value = lineHeader[idx] ?? string.Empty;
            // Header names are left-aligned and padded to width+2. For the width-6 example, "Size"
            // becomes "Size" plus four spaces.
            builder.Append(value.PadRight(widths[idx] + 2));
        }

        builder.AppendLine();

        for (var idx = 0; idx < lineHeader.Count; idx++)
        {
            // A dash underline of exactly the column width, followed by the same two-space gap
            // used between columns.
            builder.Append(new string('-', widths[idx])).Append("  ");
        }

        builder.AppendLine();

        foreach (var row in reportItems)
        {
            for (var idx = 0; idx < lineHeader.Count; idx++)
            {
                // Rows shorter than the header get empty cells, so every line has the same number
                // of columns.
                var cell = idx < row.Count ? row[idx] : string.Empty;
                cell ??= string.Empty;

                // The first column (Action) is left-aligned. Every other column is right-aligned
                // to its width, then followed by two spaces.
                if (idx == 0)
                {
                    builder.Append(cell.PadRight(widths[idx] + 2));
                }
                else
                {
                    builder.Append(cell.PadLeft(widths[idx])).Append("  ");
                }
            }

            builder.AppendLine();
        }

        return builder.ToString();
    }

    /// <summary>
    /// Writes contents to the given file, replacing anything already there. Any exception is caught
    /// and logged as a warning, so a failed marker write never fails the mirror itself.
    /// </summary>
    private static void PrepareTempFileWithLog(FileInfo destination, string contents, IFluentLog log)
    {
        try
        {
            destination.Directory!.Create();
            
            File.WriteAllText(destination.FullName, contents);
            if (log.IsDebugEnabled)
            {
                log.Debug($"Temp file '{destination.FullName}' has been created (contents: '{contents}')");
            }
        }
        catch (Exception e)
        {
            log.Warn("Failed to store update time in directory" + destination.FullName + ", error: " + e.Message);
        }
    }
}
