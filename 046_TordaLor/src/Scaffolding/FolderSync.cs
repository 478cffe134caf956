/*
 * Mirrors every file under a source folder tree into a destination folder, using a SyncReport.txt
 * marker in the destination to choose between a first full copy and a hash-compared update.
 * CopyDirectory builds a plan of CopyPlanItem rows, logs it as a fixed-width table, copies the
 * rows whose Action begins with "YES", and then writes the current time to the marker. Only source
 * files are enumerated, so files that exist only in the destination are left alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

internal static class FolderSync
{
    /// <summary>
    /// Shown in a hash column when no hash was computed, as on a first run.
    /// </summary>
    private const string HashNotApplicable = "N/A";
    /// <summary>
    /// Shown as the destination hash when no destination file exists.
    /// </summary>
    private const string HashMissing = "MISSING";

    private static readonly IFluentLog Log = typeof(FolderSync).PrepareLogger();

    public static bool CopyDirectory(
        DirectoryInfo source,
        DirectoryInfo destination)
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
        var reportFile = new FileInfo(Path.Combine(destination.FullName, "SyncReport.txt"));
        // Only the marker's existence is checked, never its contents, so deleting it forces every
        // file to be copied again.
        var isUpdate = reportFile.Exists;
        var reportData = ProcessPreSyncDirectoryInfo(source, destination, isUpdate);
        var headers = new[]
        {
            "Action",
            "RelativePath",
            "Size",
            "CreatedAt",
            "ModifiedAt",
            "SrcHash",
            "DstHash"
        };
        var rows = reportData.Select(x => new[] { x.Action, x.RelativePath, x.Size, x.CreatedAt, x.ModifiedAt, x.SrcHash, x.DstHash });
        var fullReport = string.Concat($"Sync Report from\n{source.FullName}\nto\n{destination.FullName}\n\n\n", PrintFormattedDataReport(headers, rows));
        Log.Info(fullReport);
        var shouldAddifUpdate = PerformSynchronization(reportData, Log);
        var syncTime = DateTimeOffset.Now;
        var finalText = syncTime.ToString("O");
        // The marker is written after copying, so an exception thrown while copying skips it and
        // the next run repeats the full first-run copy.
        WriteLogFile(reportFile, finalText, Log);
        // True when at least one file was copied.
        return shouldAddifUpdate;
    }

    private static IReadOnlyList<CopyPlanItem> ProcessPreSyncDirectoryInfo(DirectoryInfo source, DirectoryInfo destination, bool isUpdate)
    {
        var reportData = new List<CopyPlanItem>();
        var filesFound = source.GetFilesSafe("*", SearchOption.AllDirectories);
        for (var index = 0; index < filesFound.Length; index++)
        {
            var srcFileInfo = filesFound[index];
            var relativePath = Path.GetRelativePath(source.FullName, srcFileInfo.FullName);
            var dstFileInfo = new FileInfo(Path.Combine(destination.FullName, relativePath));
            var showHashes = isUpdate;
            // On a first run no file is opened for hashing, which keeps the planning cheap.
            var srcHashDisplay = showHashes ? TryGetMD5Hash(srcFileInfo) : HashNotApplicable;
            // Nested conditional: an absent destination file gives MISSING; otherwise it is hashed
            // in update mode and shows N/A on a first run.
            var dstHashDisplay = dstFileInfo.Exists ? isUpdate ? TryGetMD5Hash(dstFileInfo) : HashNotApplicable : HashMissing;
            // In update mode a file counts as identical only when the hashes match, ignoring case,
            // and the byte lengths match; every other case is copied.
            var toSync = !isUpdate ? "YES (New)" :
                dstFileInfo.Exists == false ? "YES (New)" :
                string.Equals(srcHashDisplay, dstHashDisplay, StringComparison.OrdinalIgnoreCase) && srcFileInfo.Length == dstFileInfo.Length ? "NO (Identical)" : "YES (Different)";
            reportData.Add(
                new CopyPlanItem(
                    Source: srcFileInfo,
                    Destination: dstFileInfo,
                    RelativePath: relativePath,
                    Size: ByteSize.FromBytes(srcFileInfo.Length).ToString(),
                    CreatedAt: srcFileInfo.CreationTime.ToString(CultureInfo.InvariantCulture),
                    ModifiedAt: srcFileInfo.LastWriteTime.ToString(CultureInfo.InvariantCulture),
                    SrcHash: srcHashDisplay,
                    DstHash: dstHashDisplay,
                    Action: toSync));
        }

        return reportData;
    }

    private static bool PerformSynchronization(IEnumerable<CopyPlanItem> reportData, IFluentLog log)
    {
        var shouldAddifUpdate = false;
        // PerformSynchronization relies on the "YES" prefix of the Action text, so a new action
        // wording must keep it for the file to be copied.
        foreach (var syncData in reportData.Where(x => x.Action.StartsWith("YES", StringComparison.OrdinalIgnoreCase)))
        {
            // Creates nested destination subfolders before the copy, since the relative path may
            // point several levels deep.
            syncData.Destination.Directory.Create();
            if (log.IsDebugEnabled) log.Debug($"SYNC {syncData.RelativePath} from {syncData.Source.FullName} to {syncData.Destination.FullName}");
            syncData.Source.CopyToUsingStreams(syncData.Destination.FullName, true, 81920);
            shouldAddifUpdate = true;
        }

        return shouldAddifUpdate;
    }

    private static string TryGetMD5Hash(FileInfo file)
    {
        try
        {
            using var md5 = System.Security.Cryptography.MD5.Create();
            using var stream = file.OpenRead();
            // Gives uppercase hex without separators, for example bytes AB 01 become "AB-01" and
            // then "AB01".
            return BitConverter.ToString(md5.ComputeHash(stream))
                .Replace("-", string.Empty);
        }
        catch
        {
            // Any failure to open or read the file gives "-", which differs from both N/A and
            // MISSING.
            return "-";
        }
    }

    private static string PrintFormattedDataReport(IEnumerable<string> headerItems, IEnumerable<IEnumerable<string>> rows)
    {
        var headers = headerItems.ToList();
        var stringRows = rows.Select(x => x.ToList()).ToList();
        // Each column is as wide as its longest header or cell, for example "Size" (4) and "1.5
        // MB" (6) give a width of 6.
        var columnWidths = new int[headers.Count];
        for (var index = 0; index < headers.Count; index++)
        {
            columnWidths[index] = headers[index]?.Length ?? 0;
        }

        foreach (var row in stringRows)
        {
            // Cells beyond the header count are ignored, and short rows only widen the columns
            // they have.
            for (var column = 0; column < headers.Count && column < row.Count; column++)
            {
                columnWidths[column] = Math.Max(columnWidths[column], (row[column] ?? string.Empty).Length);
            }
        }

        var output = new StringBuilder();
        for (var column = 0; column < headers.Count; column++)
        {
            var header = headers[column] ?? string.Empty;
            output.Append(header.PadRight(columnWidths[column] + 2));
        }

        output.AppendLine();
        for (var column = 0; column < headers.Count; column++)
        {
            output.Append(new string('-', columnWidths[column]))
                .Append("  ");
        }

        output.AppendLine();
        foreach (var row in stringRows)
        {
            for (var column = 0; column < headers.Count; column++)
            {
                // Missing cells in a short row print as blanks, so every line keeps the same
                // column layout.
                var item = column >= row.Count ? string.Empty : row[column] ?? string.Empty;
                // The first column is left-aligned and the rest are right-aligned; every column
                // ends with two spaces of gap.
                if (column == 0)
                {
                    output.Append(item.PadRight(columnWidths[column] + 2));
                }
                else
                {
                    output.Append(item.PadLeft(columnWidths[column]))
                        .Append("  ");
                }
            }

            output.AppendLine();
        }

        return output.ToString();
    }

    private static void WriteLogFile(FileInfo logFile, string text, IFluentLog log)
    {
        try
        {
            logFile.Directory.Create();
            File.WriteAllText(logFile.FullName, text);
            if (log.IsDebugEnabled)
            {
                log.Debug($"Sync Report saved to {logFile.FullName}, text: {text}");
            }
        }
        catch (Exception ex)
        {
            // A failed write is only logged, so the caller still returns its copy result.
            log.Warn($"Could not save Sync Report to {logFile.FullName}, ex: {ex.Message}");
        }
    }

    /// <summary>
    /// One planned file; every field except the two FileInfo values is text already formatted for
    /// the report table.
    /// </summary>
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
