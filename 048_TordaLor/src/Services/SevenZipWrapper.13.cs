/*
 * Runs the 7z.exe found in the application's base directory as a hidden child process to build and
 * unpack archives. Each public operation puts a 7-Zip command line, with every path in double
 * quotes, on a new ProcessStartInfo and passes it to ProcessHelper.RunCmd. Creating an archive
 * checks for success by testing whether the output file now exists. Extraction creates the target
 * directory first and then logs the top-level files found there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Scaffolding;
using JetBrains.Annotations;
using TordaLor.Logging;

namespace TordaLor.Services
{
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

        private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

        public void AddToArchive(FileInfo outputArchive, IReadOnlyList<FileInfo> filesToAdd)
        {
            Log.Info($"Compressing '{outputArchive}' into archive, files count: {filesToAdd.Select(x => x.FullName).JoinStrings("; ")}");
            // Paths go into a set so a file listed twice is passed once; a count mismatch against
            // the input shows duplicates, which are only logged.
            var fileNames = filesToAdd.Select(x => x.FullName).ToHashSet();
            if (fileNames.Count != filesToAdd.Count)
            {
                Log.Warn($"Original file list contains duplicates: {filesToAdd.Select(x => x.FullName)}");
            }
            var startInfo = CreateProcessStartupInfo();
            // "a" is the 7-Zip add command; the quoted archive path comes before the files to add.
            var args = new List<string>
            {
                "a",
                "\"" + outputArchive.FullName + "\"",
            };

            fileNames.Select(x => "\"" + x + "\"").ForEach(args.Add);
            startInfo.Arguments = args.JoinStrings(" ");
            ProcessHelper.RunCmd(startInfo);
            // FileInfo caches its state from before the process ran, so without Refresh, Exists
            // could still report false.
            outputArchive.Refresh();
            if (!outputArchive.Exists)
            {
                throw new FileNotFoundException($"Failed to create archive '{outputArchive}'");
            }

            Log.Info($"Archive '{outputArchive}' saved, bytes: {outputArchive.Length}");
        }

        public void ExtractArchive([NotNull] FileInfo archive, [NotNull] DirectoryInfo outputDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments arguments)
        {
            Log.Info($"Extracting archive {arguments}");

            if (!arguments.OutputDirectory.Exists)
            {
                Log.Info($"Output directory {arguments.OutputDirectory} doesn't exist. Creating.");
                arguments.OutputDirectory.Create();
            }

            var startInfo = CreateProcessStartupInfo();
            // "x" extracts with full paths; -o takes the quoted directory with no space, and -aoa,
            // added only when OverwriteAll is set, overwrites existing files without prompting.
            var args = new List<string>()
            {
                "x",
                "\"" + arguments.Archive.FullName + "\"",
                "-o" + "\"" + arguments.OutputDirectory.FullName + "\"",
                arguments.OverwriteAll ? "-aoa" : string.Empty
            };

            startInfo.Arguments = args.JoinStrings(" ");
            ProcessHelper.RunCmd(startInfo);
            Log.Info("Extracted archive\nContents:\n" + arguments.OutputDirectory.EnumerateFiles().Select(x => x.FullName).JoinStrings("\n"));
        }

        /// <summary>
        /// Output and error are redirected and no window is created, so 7-Zip runs silently.
        /// </summary>
        private static ProcessStartInfo CreateProcessStartupInfo()
        {
            return new ProcessStartInfo(SevenZipExecutablePath)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
        }
    }
}
