/*
 * Copies the files found under a source folder into an archive folder at the same relative paths,
 * logs a table of the planned actions, and returns whether anything was copied. When the archive
 * has no files.list marker, every source file is marked new and no hashes are computed. Once the
 * marker exists, each file is copied only if its archive copy is missing or differs in length or
 * MD5. The marker is rewritten after copying, so only a run that writes it switches the next run
 * to change detection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using ByteSizeLib;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;



internal static class FolderMirror
{
    private static readonly IFluentLog Log = typeof(FolderMirror).PrepareLogger();

    /// <summary>
    /// Returns true if at least one file was copied; null arguments throw before anything touches
    /// the disk.
    /// </summary>
    public static bool MirrorFolder(DirectoryInfo sourceFolder, DirectoryInfo archive)
    {
        
        if (sourceFolder == null)
        {
            throw new ArgumentNullException(nameof(sourceFolder));
        }
        if (archive == null)
        {
            throw new ArgumentNullException(nameof(archive));
        }
        
        // Creating the archive first lets the files.list probe and later copies target an existing
        // root; Create does nothing if the folder already exists.
        archive.Create();
        
        var filesToArchive = new FileInfo(Path.Combine(archive.FullName, "files.list"));
        var existingFilesListExists = filesToArchive.Exists;
        // Only the existence of files.list matters here; its timestamp content is never read.
        var handleChangesOnly = existingFilesListExists;
        var updatedFileList = CreateFilesToArchiveList(sourceFolder, archive, handleChangesOnly);
        
        // The header order must match the order of values in each row array, since columns are
        // matched by position.
        var reportTable = SerializeReportToTable(new[]
        {
            "Action",
            "File",
            "Size",
            "Created",
            "Modified",
            "Source Hash",
            "Previous Hash",
        }, updatedFileList.Select(x => new[]
        {
            x.Action,
            x.RelativePath,
            x.Size,
            x.CreatedAt,
            x.ModifiedAt,
            x.SrcHash,
            x.DstHash
        }));
        
        Log.Info($"Source directory: {sourceFolder.FullName}\nTarget directory: {archive.FullName}\n{reportTable}");

        // Copying runs after the report is logged, so the table shows the state before this run's
        // copies; an exception from a copy propagates and files.list is not rewritten.
        var savedSomething = SaveChangedFiles(updatedFileList, Log);

        var now = DateTimeOffset.Now.ToString("O");
        // The marker is written even when nothing was copied; if writing fails only a warning is
        // logged, so the next run again treats every file as new.
        SaveFilesToArchiveList(filesToArchive, now, Log);
        return savedSomething;
    }

    private static IReadOnlyList<FileSyncEntry> CreateFilesToArchiveList(DirectoryInfo sourceFolder, DirectoryInfo archive, bool handleChangesOnly)
    {
        var result = new List<FileSyncEntry>();
        var sourceFiles = sourceFolder.GetFilesSafe("*", SearchOption.AllDirectories);
        foreach (var sourceFile in sourceFiles)
        {
            var relativePath = Path.GetRelativePath(sourceFolder.FullName, sourceFile.FullName);
            var archiveFileName = new FileInfo(Path.Combine(archive.FullName, relativePath));
            var srcSize = ByteSize.FromBytes(sourceFile.Length);
            var srcSizeString = srcSize.ToString();
            

            // On a first run both hash columns show "not-calculated" (or "file-not-found" for a
            // missing copy) and no file is read.
            var srcHash = handleChangesOnly ? CalculateMD5(sourceFile) : "not-calculated";
            var dstHash = default(string);
            if(archiveFileName.Exists == false)
            {
                dstHash ="file-not-found";
            }
            else
            {
                dstHash = handleChangesOnly ? CalculateMD5(archiveFileName) : "not-calculated";
            }
            string action;
            if (!handleChangesOnly)
            {
                action = "New file";
            }
            else
            {
                if(!archiveFileName.Exists)
                {
                    action = "New file";
                }
                else if(sourceFile.Length != archiveFileName.Length || !string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase))
                {
                    action = "Update";
                }
                else
                {
                    // An empty action marks an unchanged file; the filter in SaveChangedFiles
                    // skips it.
                    action = "";
                }
            }

            result.Add(new FileSyncEntry(
                sourceFile,
                archiveFileName,
                relativePath,
                srcSizeString,
                sourceFile.CreationTime.ToString(CultureInfo.InvariantCulture),
                sourceFile.LastWriteTime.ToString(CultureInfo.InvariantCulture),
                srcHash,
                dstHash,
                action
            ));
        }

        return result;
    }

    private static bool SaveChangedFiles(IEnumerable<FileSyncEntry> sourceFiles, IFluentLog log)
    {
        var savedSomething = false;
        // Matches by case-insensitive substring, so "New file" passes via "new" and "Update" via
        // "update".
        foreach (var sourceFile in sourceFiles.Where(x => x.Action.ToLowerInvariant().Contains("new") || x.Action.ToLowerInvariant().Contains("update")))
        {
            // Creates any nested folders the relative path needs, e.g. a/b for a/b/c.txt.
            sourceFile.Destination.Directory.Create();
            if(log.IsDebugEnabled)
            {
                log.Debug($"[Archiver] Copying {sourceFile.RelativePath} input '{sourceFile.Source.FullName}', output '{sourceFile.Destination.FullName}'");
            }

            sourceFile.Source.CopyToUsingStreams(sourceFile.Destination.FullName, true, 81920);
            savedSomething = true;
        }

        return savedSomething;
    }

    /// <summary>
    /// Produces 32 uppercase hex characters, since BitConverter gives "AB-CD-..." and the dashes
    /// are removed; any failure returns a fixed placeholder instead of throwing.
    /// </summary>
    private static string CalculateMD5(FileInfo filename)
    {
        try
        {
            using (var md5 = MD5.Create())
            {
                using var stream = filename.OpenRead();
                var hash = md5.ComputeHash(stream);
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
        catch
        {
            return "hash-calculation-failed";
        }
    }
    /// <summary>
    /// Each column's width is the longest of its header and cells, e.g. "Action" (6) against "New
    /// file" (8) gives 8.
    /// </summary>
    private static string SerializeReportToTable(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> rows)
    {
        var headerItems = headers.ToList();
        var structuredRows = rows.Select(x => x.ToList()).ToList();
        
        var colWidths = new int[headerItems.Count];
        for(int col = 0; col < headerItems.Count; col++)
        {
            colWidths[col] = headerItems[col]?.Length ?? 0;
        }

        foreach (var row in structuredRows)
        {
            // Cells beyond the header count are ignored, and short rows leave widths unchanged.
            for (var col = 0; col < headerItems.Count && col < row.Count; col++)
            {
                colWidths[col] = Math.Max(colWidths[col], row[col]?.Length ?? 0);
            }
        }

        var result = new System.Text.StringBuilder();
        for (var col = 0; col < headerItems.Count; col++)
        {
            var text = headerItems[col] ?? string.Empty;
            result.Append(text.PadRight(colWidths[col] + 2));
        }
        result.AppendLine();
        
        for (var col = 0; col < headerItems.Count; col++)
        {
            // Each column's dash run is followed by its own line break, so the dashes appear one
            // column per line.
            result.Append($"{new string('-', colWidths[col])}{Environment.NewLine}");
        }
        result.AppendLine();

        foreach (var row in structuredRows)
        {
            for (var col = 0; col < headerItems.Count; col++)
            {
                // Missing or null cells print as empty text padded to the column width.
                var text = col >= row.Count ? string.Empty : row[col];
                if(text == null)
                {
                    text = string.Empty;
                }
                // The first column is left-aligned with two extra spaces; the others are
                // right-aligned to their width and each is followed by a line break.
                if (col == 0)
                {
                    result.Append(text.PadRight(colWidths[col] + 2));
                }
                else
                {
                    result.Append(text.PadLeft(colWidths[col])).Append(Environment.NewLine);
                }
            }
            result.AppendLine();
        }

        return result.ToString();
    }
    private static void SaveFilesToArchiveList(FileInfo archiveFileList, string now, IFluentLog log)
    {
        try
        {
            archiveFileList.Directory.Create();
            // Overwrites the marker with a round-trip ("O") timestamp.
            File.WriteAllText(archiveFileList.FullName, now);
            if (log.IsDebugEnabled)
            {
                log.Debug($"[Archiver] Output {archiveFileList.FullName} saved successfully, contents:\r\n{now}");
            }
        }
        catch (Exception e)
        {
            log.Warn($"[Archiver] Failed to save {archiveFileList.FullName}, reason: {e.Message}");
        }
    }
    
    /// <summary>
    /// One report row and copy job: the source and archive files plus display strings for size,
    /// times, hashes and the chosen action.
    /// </summary>
    private record FileSyncEntry(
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
