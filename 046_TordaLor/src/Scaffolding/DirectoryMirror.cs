/*
 * Mirrors every file under a source directory into an output folder and reports what was done.
 * TryCreateDiagnosticsDump enumerates the source tree into FileCopyEntry rows, logs them as an
 * aligned text table, copies the rows that need it, and then writes a timestamp to output.txt in
 * the output folder. That output.txt acts as a marker. When it is absent, every file is copied
 * unconditionally. When it is present, MD5 hashes and lengths of source and destination decide
 * which files are copied.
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

namespace TordaLor.Scaffolding
{
    internal static class DirectoryMirror
    {
        private static readonly IFluentLog Log = typeof(DirectoryMirror).PrepareLogger();

        /// <summary>
        /// Both arguments must be non-null. The result is true only when at least one file was
        /// actually copied.
        /// </summary>
        public static bool TryCreateDiagnosticsDump(this DirectoryInfo directory, DirectoryInfo outputFolder)
        {
            if (directory == null)
                throw new ArgumentNullException(nameof(directory));
            if (outputFolder == null)
                throw new ArgumentNullException(nameof(outputFolder));

            outputFolder.Create();

            var resultFile = new FileInfo(Path.Combine(outputFolder.FullName, "output.txt"));
            // The marker must be checked before WriteResults at the end, because that write
            // creates it. On a first run this reads false and hashing is skipped.
            var resultFileExists = resultFile.Exists;

            // The entries are materialized once, so hashing runs a single time and the logged
            // table and the copy step see the same rows.
            var nrows = EnumerateDirectoriesToCopy(directory, outputFolder, resultFileExists).ToArray();
            var processedDirectoriesTable = nrows.Select(x => new[]
            {
                x.Action, x.RelativePath, x.Size, x.CreatedAt, x.ModifiedAt, x.SrcHash, x.DstHash
            });
            
            // The header order must match the cell order built just above. The table only goes to
            // the log, not to output.txt.
            var resultText = TableFormatter(new[] {"Action", "RelativePath", "Size", "CreatedAt", "ModifiedAt", "SrcHash", "DstHash"}, processedDirectoriesTable);

            Log.Info($"Copied {directory.FullName} to {outputFolder.FullName}\n\n" + resultText);
         
            var copiedFiles = CopyEnumeratedFiles(nrows, Log);
            
            var modifiedAtString = DateTimeOffset.Now.ToString("dd.MM.yyyy HH:mm:ss (z)");
           
            // Only the timestamp string is written, replacing any earlier content. Write failures
            // are logged rather than thrown, so they never change the returned value.
            WriteResults(resultFile, modifiedAtString, Log);
            return copiedFiles;
        }

        /// <summary>
        /// calculateHash is the marker-exists flag from the caller. Files are gathered from all
        /// subdirectories via GetFilesSafe.
        /// </summary>
        private static IReadOnlyList<FileCopyEntry> EnumerateDirectoriesToCopy(DirectoryInfo directory, DirectoryInfo outputFolder, bool calculateHash)
        {
            var result = new List<FileCopyEntry>();
            foreach (var srcFile in directory.GetFilesSafe("*", SearchOption.AllDirectories))
            {
                // For a source C:\a and file C:\a\b\c.txt this yields b\c.txt, which is recreated
                // under the output folder.
                var relativePath = Path.GetRelativePath(directory.FullName, srcFile.FullName);
                var dstFile = new FileInfo(Path.Combine(outputFolder.FullName, relativePath));
                var size = ByteSize.FromBytes(srcFile.Length);
                var sizeString = size.ToString();
                
                var srcHash = calculateHash ? CalculateHash(srcFile) : "N/A";
                var dstHash = !dstFile.Exists ? "N/A" :
                    calculateHash ? CalculateHash(dstFile) : "N/A";
                // Without hashing the action is always "Copied". With hashing, a missing
                // destination gives "Copy new". Otherwise, a hash or length difference gives "Copy
                // updated", and anything else gives "Not copied". If both hashes fail they are
                // both "-", so only the length check decides.
                var action = !calculateHash ? "Copied" : 
                    !dstFile.Exists ? "Copy new" : 
                    !string.Equals(srcHash, dstHash, StringComparison.OrdinalIgnoreCase) || srcFile.Length != dstFile.Length ? "Copy updated" : "Not copied";
                
                result.Add(new FileCopyEntry(
                    srcFile, 
                    dstFile,
                    relativePath,
                    sizeString,
                    CreatedAt: srcFile.CreationTime.ToString(CultureInfo.InvariantCulture),
                    ModifiedAt: srcFile.LastWriteTime.ToString(CultureInfo.InvariantCulture),
                    srcHash, dstHash, action));
            }

            return result;
        }
        
        private static bool CopyEnumeratedFiles(IEnumerable<FileCopyEntry> filesToCopy, IFluentLog log)
        {
            var hasAnyChanges = false;

            // The "Cop" prefix selects "Copy new", "Copy updated" and "Copied" but skips "Not
            // copied", so the action strings and this filter must change together.
            foreach (var file in filesToCopy.Where(x => x.Action.StartsWith("Cop", StringComparison.OrdinalIgnoreCase)))
            {
                // Nested relative paths need their parent folders to exist before the copy.
                file.Destination.Directory.Create();
                if (log.IsDebugEnabled)
                {
                    log.Debug($"Copying {file.RelativePath} from {file.Source.FullName} to {file.Destination.FullName}");
                }

                // Overwrite is required because "Copy updated" targets files that already exist.
                file.Source.CopyToUsingStreams(file.Destination.FullName, overwrite: true);
                hasAnyChanges = true;
            }

            return hasAnyChanges;
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest as 32 uppercase hex characters with the dashes removed,
        /// or "-" if the file cannot be read.
        /// </summary>
        private static string CalculateHash(FileInfo file)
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

        private static string TableFormatter(IEnumerable<string> headers, IEnumerable<IEnumerable<string>> rows)
        {
            // Find max lengths of headers for table formatting
            var headersList = headers.ToList();
            var rowsList = rows.Select(x => x.ToList()).ToList();
            var columnWidths = new int[headersList.Count];
            for (int i = 0; i < headersList.Count; i++)
            {
                // Column widths start at the header length, with a null header counting as zero.
                columnWidths[i] = headersList[i]?.Length ?? 0;
            }

            foreach (var row in rowsList)
            {
                // Cells beyond the header count are ignored when sizing, and they are also never
                // printed.
                for (int i = 0; i < headersList.Count && i < row.Count; i++)
                {
                    columnWidths[i] = Math.Max(columnWidths[i], row[i]?.Length ?? 0);
                }
            }

            StringBuilder output = new StringBuilder();
            
            // Append headers to StringBuilder
            for (int i = 0; i < headersList.Count; i++)
            {
                string header = headersList[i] ?? string.Empty;
                output.Append(header.PadRight(columnWidths[i] + 2));
            }

            output.AppendLine();

            // Add a separator row
            for (int i = 0; i < headersList.Count; i++)
            {
                // The two trailing spaces line up with the +2 padding used for the header cells.
                output.Append(new string('-', columnWidths[i])).Append("  ");
            }

            output.AppendLine();

            // Append each row to StringBuilder
            foreach (var row in rowsList)
            {
                for (int i = 0; i < columnWidths.Length; i++)
                {
                    // Missing or null cells render as blanks so every row keeps the full column
                    // count.
                    string cell = (i < row.Count) ? row[i] ?? string.Empty : string.Empty;
                    if (i == 0)  // Left align the first column
                    {
                        output.Append(cell.PadRight(columnWidths[i] + 2));
                    }
                    else  // Right align all other columns
                    {
                        // With width 4, the cell "ab" becomes "  ab" followed by two spaces, which
                        // keeps each column the same total width as the header.
                        output.Append(cell.PadLeft(columnWidths[i])).Append("  ");
                    }
                }
                output.AppendLine();
            }


            return output.ToString();
        }

        private static void WriteResults(FileInfo resultFile, string results, IFluentLog log)
        {
            try
            {
                // The folder is created again here so the write does not depend on the earlier
                // Create call.
                resultFile.Directory.Create();
                File.WriteAllText(resultFile.FullName, results);
                if (log.IsDebugEnabled)
                {
                    log.Debug($"Written diagnostic dump file '{resultFile.FullName}', results: {results}");
                }
            }
            catch (Exception ex)
            {
                log.Warn("Error writing file: " + resultFile.FullName + ", error: " + ex.Message);
            }
        }


        /// <summary>
        /// Every display field is stored as a preformatted string, so the table builder can use the
        /// fields directly as cells.
        /// </summary>
        private record FileCopyEntry(FileInfo Source, FileInfo Destination, string RelativePath, string Size,
            string CreatedAt, string ModifiedAt, string SrcHash, string DstHash, string Action);
    }
}
