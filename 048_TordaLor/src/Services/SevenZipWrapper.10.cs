/*
 * Drives a 7z.exe placed beside the application to build 7z archives and to extract them. Each
 * operation builds a quoted command line and runs it through ProcessHelper.RunCmd. Both share one
 * ProcessStartInfo template that hides the window and redirects both output streams. Adding
 * removes duplicate paths and checks afterwards that the archive exists. Extracting creates the
 * output directory first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{ 
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

        private static readonly string SevenZipBinaryPath =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

        public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
        {
            Log.Info($"Adding files to archive, archive: {archive}, files:\n\t{files.Select(x => $"{x.Name} (size: {x.Length} bytes)").JoinStrings("\n\t")}");
            // Duplicates are found by full path, and HashSet enumeration order is unspecified, so
            // the order of files on the command line may differ from the input order.
            var uniqueFiles = files.Select(x => x.FullName).ToHashSet();
            if (uniqueFiles.Count != files.Count)
            {
                // The message lists every input path, duplicates included, not only the ones that
                // were dropped.
                Log.Warn($"Removed duplicated file names: {files.Select(x => x.FullName).JoinStrings(", ")}");
            }

            var processInfo = GetProcessStartInfo();
            var arguments = new List<string>
            {
                "a",
                "-t7z",
                $"\"{archive.FullName}\"",
            };

            uniqueFiles.Select(x => $"\"{x}\"").ForEach(arguments.Add);
            processInfo.Arguments = arguments.JoinStrings(" ");

            ProcessHelper.RunCmd(processInfo);
            // FileInfo caches Exists and Length from before the process ran, so without this
            // refresh a newly written archive would appear to be missing.
            archive.Refresh();
            if (!archive.Exists)
            {
                throw new FileNotFoundException($"Process finished but output archive is missing({archive})");
            }

            Log.Info($"Compressed to file '{archive}' with size {archive.Length} bytes)");
        }

        public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments extractArgs)
        {
            Log.Info($"Extracting archive: {extractArgs}");

            if (!extractArgs.OutputDirectory.Exists)
            {
                Log.Info($"Output directory does not exist - creating it: {extractArgs.OutputDirectory}");
                extractArgs.OutputDirectory.Create();
            }

            var processInfo = GetProcessStartInfo();
            var arguments = new List<string>
            {
                "e",
                $"\"{extractArgs.Archive.FullName}\"",
                $"\"-o{extractArgs.OutputDirectory.FullName}\"",
                extractArgs.OverwriteAll ? "-y" : string.Empty,
            };

            processInfo.Arguments = arguments.JoinStrings(" ");
            ProcessHelper.RunCmd(processInfo);
            // Lists only top-level files in the output directory, including any that were there
            // before extraction.
            Log.Info("Extracted files from archive:\n\t" + extractArgs.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} (size: {x.Length} bytes)").JoinStrings("\n\t"));
        }

        private static ProcessStartInfo GetProcessStartInfo()
        {
            return new ProcessStartInfo(SevenZipBinaryPath)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
        }
    }
}
