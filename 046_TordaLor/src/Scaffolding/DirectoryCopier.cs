/*
 * Mirrors a source directory tree into a target directory, copying only files that are new or
 * whose content differs. CopyDirectory builds a plan with one item per source file, logs it as a
 * text table, carries out the copy steps, and then writes a timestamp to a hashes.txt marker in
 * the target. ExecuteCopyPlan acts only on items whose action string starts with "copy". The
 * marker is written after each run unless the write fails, so later runs compare MD5 hashes
 * instead of copying only missing files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TordaLor.Logging;
using ByteSizeLib;

namespace TordaLor.Scaffolding;

internal static class DirectoryCopier
{
    /// <summary>
    /// Returns true when at least one file was copied. Both arguments must be non-null. The target
    /// directory is created first so that the marker path and the copies have a parent.
    /// </summary>
    public static bool CopyDirectory(DirectoryInfo sourceDir, DirectoryInfo targetDir)
    {
        if (sourceDir == null)
        {
            throw new ArgumentNullException(nameof(sourceDir));
        }

        if (targetDir == null)
        {
            throw new ArgumentNullException(nameof(targetDir));
        }

        targetDir.Create();
        var hashFile = new FileInfo(Path.Combine(targetDir.FullName, "hashes.txt"));
        // The marker's presence is the only switch for hashing. Without it, files missing from the
        // target are copied, and every other action is "<not computed>", which does not start with
        // "copy", so those files are skipped on this run.
        var computeHashes = hashFile.Exists;
        var plan = BuildCopyPlan(sourceDir, targetDir, computeHashes);
        var table = FormatTable(
            new[] {"Action", "Path", "Size", "Created", "Modified", "Source Hash", "Target Hash"},
            plan.Select(x => new[] {x.Action, x.RelativePath, x.Size, x.CreatedAt, x.ModifiedAt, x.SrcHash, x.DstHash}));
        Log.Info($"Files to process {sourceDir.FullName} => {targetDir.FullName}{Environment.NewLine}" + table);
        var copied = ExecuteCopyPlan(plan, Log);
        // The "s" pattern gives a sortable local date and time with no offset; this text, not a
        // hash, is what the marker file receives.
        var timestamp = DateTimeOffset.Now.ToString("s");
        StoreContentHash(hashFile, timestamp, Log);
        return copied;
    }

    /// <summary>
    /// Produces one item per file found below sourceDir at any depth. When hashing is on, every
    /// source file and every existing target file is read in full, which can dominate the run time
    /// on large trees.
    /// </summary>
    private static IReadOnlyList<CopyPlanItem> BuildCopyPlan(DirectoryInfo sourceDir, DirectoryInfo targetDir, bool computeHashes)
    {
        var result = new List<CopyPlanItem>();
        var files = sourceDir.GetFilesSafe("*.*", SearchOption.AllDirectories);
        foreach (var sourceFile in files)
        {
            // The relative path keeps the subfolder layout, so a/b.txt in the source maps to
            // targetDir/a/b.txt.
            var relativePath = Path.GetRelativePath(sourceDir.FullName, sourceFile.FullName);
            var targetFile = new FileInfo(Path.Combine(targetDir.FullName, relativePath));
            var size = ByteSize.FromBytes(sourceFile.Length).ToString();
            var srcHash = computeHashes ? ComputeHash(sourceFile) : "<not computed>";
            string dstHash;
            if (!targetFile.Exists)
            {
                dstHash = "<not computed>";
            }
            else
            {
                dstHash = computeHashes ? ComputeHash(targetFile) : "<not computed>";
            }

            string action;
            if (!targetFile.Exists)
            {
                action = "copy (file is new)";
            }
            else if (!computeHashes)
            {
                action = "<not computed>";
            }
            else if (!string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase) || sourceFile.Length != targetFile.Length)
            {
                action = "copy (diff hashsum)";
            }
            else
            {
                action = "no-op (same hash)";
            }

            // Times use the invariant culture so the table reads the same on every machine.
            result.Add(new CopyPlanItem(sourceFile, targetFile, relativePath, size, sourceFile.CreationTime.ToString(CultureInfo.InvariantCulture), sourceFile.LastWriteTime.ToString(CultureInfo.InvariantCulture), srcHash, dstHash, action));
        }

        return result;
    }

    /// <summary>
    /// Returns true if any item was copied. Each destination's folder is created before its copy,
    /// so new subfolders in the source appear in the target.
    /// </summary>
    private static bool ExecuteCopyPlan(IEnumerable<CopyPlanItem> plan, IFluentLog log)
    {
        var copied = false;
        foreach (var item in plan.Where(x => x.Action.StartsWith("copy", StringComparison.OrdinalIgnoreCase)))
        {
            item.Destination.Directory.Create();
            if (log.IsDebugEnabled)
            {
                log.Debug($"Copying {item.RelativePath} ({item.Source.FullName} ==> {item.Destination.FullName}");
            }
            item.Source.CopyToUsingStreams(item.Destination.FullName, true, 81920);
            copied = true;
        }

        return copied;
    }

    /// <summary>
    /// Returns the MD5 digest as 32 uppercase hex digits with the hyphens removed. Any failure to
    /// open or read the file yields "-" instead of an exception, so one unreadable file does not
    /// stop the plan.
    /// </summary>
    private static string ComputeHash(FileInfo file)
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
    /// Pads cells into aligned columns, each as wide as the longest of its header and cells. For
    /// example, header "Action" (6) and cell "copy (file is new)" (18) give width 18, so that first
    /// column is left-aligned and padded to 20. Later columns are right-aligned and followed by "
    /// +". Rows shorter than the header list get empty cells, and extra cells are ignored.
    /// </summary>
    private static string FormatTable(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> rows)
    {
        var headerList = headers.ToList();
        var rowList = rows.Select(x => x.ToList()).ToList();
        var widths = new int[headerList.Count];
        for (var column = 0; column < headerList.Count; column++)
        {
            widths[column] = headerList[column]?.Length ?? 0;
        }

        foreach (var row in rowList)
        {
            for (var column = 0; column < headerList.Count && column < row.Count; column++)
            {
                widths[column] = Math.Max(widths[column], row[column]?.Length ?? 0);
            }
        }

        var builder = new StringBuilder();
        for (var column = 0; column < headerList.Count; column++)
        {
            var header = headerList[column] ?? string.Empty;
            builder.Append(header.PadRight(widths[column] + 2));
        }

        builder.AppendLine();
        for (var column = 0; column < headerList.Count; column++)
        {
            builder.Append(new string('-', widths[column])).Append(" +");
        }

        builder.AppendLine();
        foreach (var row in rowList)
        {
            for (var column = 0; column < headerList.Count; column++)
            {
                var cell = column >= row.Count ? string.Empty : row[column] ?? string.Empty;
                if (column == 0)
                {
                    builder.Append(cell.PadRight(widths[column] + 2));
                }
                else
                {
                    builder.Append(cell.PadLeft(widths[column])).Append(" +");
                }
            }

            builder.AppendLine();
        }

        return builder.ToString();
    }

    /// <summary>
    /// Failures are logged as a warning and swallowed, so the copy result is still returned. In
    /// that case the next run still lacks the marker and skips hashing again.
    /// </summary>
    private static void StoreContentHash(FileInfo file, string content, IFluentLog log)
    {
        try
        {
            file.Directory.Create();
            File.WriteAllText(file.FullName, content);
            if (log.IsDebugEnabled)
            {
                log.Debug($"Content hash stored to file {file.FullName}: {content}");
            }
        }
        catch (Exception ex)
        {
            log.Warn("Failed to store content hash to file " + file.FullName + ": " + ex.Message);
        }
    }

    /// <summary>
    /// Created once for the class; CopyDirectory passes it on to the helpers.
    /// </summary>
    private static readonly IFluentLog Log = typeof(DirectoryCopier).PrepareLogger();

    private record CopyPlanItem(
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
