/*
 * Drives an external 7z.exe, located in the application's base directory, to pack files into a zip
 * archive or to extract an archive into a folder. Each operation gets a fresh hidden process start
 * info, builds a command line from quoted paths, and runs it through RunCmd. Packing checks
 * afterwards that the archive file exists. Extraction creates the target folder first and then
 * logs its contents.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SevenZipService : ISevenZipWrapper
    {
        private static readonly IFluentLog Logger = typeof(SevenZipService).PrepareLogger();
        /// <summary>
        /// Resolved once from the base directory, so the executable must sit beside the application
        /// binaries and is not looked up on PATH.
        /// </summary>
        private static readonly string WorkingPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

        public void AddToArchive(FileInfo archiveFile, IReadOnlyList<FileInfo> files)
        {
            Logger.Info($"Packing archive {archiveFile}, files: {files.Select(x => x.FullName).JoinStrings(",")}");
            
            // Comparing this set's size with the list detects duplicates: three entries where two
            // paths match give 2 against 3.
            var uniqueFiles = files.Select(x => x.FullName).ToHashSet();
            if (uniqueFiles.Count != files.Count)
            {
                Logger.Warn($"Detected duplicates in files list to archive, unique: {string.Join(",", files.Select(x => x.FullName))}");
            }
        
            var cmd = GetProcessStartInfo();
            var arguments = new List<string>
            {
                "a",
                "-tzip",
                $"\"{archiveFile.FullName}\"",
            };
            // Only distinct paths reach the command line, each wrapped in quotes so that paths
            // with spaces stay one argument.
            uniqueFiles.Select(x => $"\"{x}\"").ForEach(arguments.Add);
            cmd.Arguments = arguments.JoinStrings(" ");

            cmd.RunCmd();
            // FileInfo caches Exists and Length from before the process ran, so the refresh is
            // needed for both the check and the log.
            archiveFile.Refresh();
            if (!archiveFile.Exists)
            {
                throw new FileNotFoundException($"App failed to pack archive {archiveFile}");
            }

            Logger.Info($"Packed archive {archiveFile} ({archiveFile.Length} bytes)");
        }

        public void ExtractArchive(FileInfo archiveFile, DirectoryInfo outputDirectory)
        {
            ExtractArchive(new(archiveFile, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments request)
        {
            Logger.Info($"Extracting archive: {request}");
            if (!request.OutputDirectory.Exists)
            {
                Logger.Info($"Creating extraction directory: {request.OutputDirectory}");
                // Creating the folder up front lets the EnumerateFiles call after extraction work
                // even when nothing was extracted.
                request.OutputDirectory.Create();
            }

            var cmd = GetProcessStartInfo();
            // The "x" command extracts under the output folder, keeping the archive's
            // subfolders. When OverwriteAll is off, the empty entry only adds a trailing
            // space.
            var cmdArguments = new List<string>
            {
                "x",
                "\"" + request.Archive.FullName + "\"",
                "-o\"" + request.OutputDirectory.FullName + "\"",
                request.OverwriteAll ? "-aoa" : string.Empty
            };
            cmd.Arguments = cmdArguments.JoinStrings(" ");

            cmd.RunCmd();
            // EnumerateFiles lists only the top level, so files placed in extracted subfolders do
            // not appear here.
            Logger.Info($"Extraction complete, output files: {request.OutputDirectory.EnumerateFiles().Select(x => x.FullName).JoinStrings(";")}");
        }

        private static ProcessStartInfo GetProcessStartInfo()
        {
            // The window is hidden and both streams are redirected, so the tool runs without a
            // console and its output stays with the process handle.
            return new(WorkingPath)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
        }
    }
}
