/*
 * Packs and unpacks archives by running a bundled console executable with 7-Zip style arguments.
 * Each operation builds its argument string and runs a hidden process with redirected output
 * through RunCmd. Packing then checks that the archive now exists on disk, and extraction creates
 * the output directory first and logs what it finds there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
        /// <summary>
        /// Resolved against the application's base directory, so the result does not depend on the
        /// current working directory.
        /// </summary>
        private static readonly string ExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sevenz\\sevenzip-x86.exe");

        public SevenZipWrapper()
        {
        }

        public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
        {
            Log.Info($"Packing archive {archive}, provided files: {files.Select(x => x.FullName).JoinStrings("; ")}");
            // Paths are deduplicated by full name, and the HashSet does not promise to keep the
            // input order, so arguments may be in a different order.
            var uniqueFiles = files.Select(x => x.FullName).ToHashSet();
            if (uniqueFiles.Count != files.Count)
            {
                Log.Warn($"Some archive items are duplicates of each other: {files.Select(x => x.FullName)}");
            }
            
            var startInfo = CreateStartInfo();
            var mergedList = new List<string>
            {
                "a",
                "-t7z",
                "\"" + archive.FullName + "\"",
            };
            uniqueFiles.Select(x => "\"" + x + "\"").ForEach(mergedList.Add);
            startInfo.Arguments = mergedList.JoinStrings(" ");
            
            startInfo.RunCmd();
            // FileInfo caches Exists and Length, so without Refresh the check below could see the
            // state from before the process ran.
            archive.Refresh();
            if (!archive.Exists)
            {
                throw new FileNotFoundException($"Failed to pack {archive}, no exception was provided. Archive was not created on disk - please check argument correctness");
            }

            Log.Info($"Archive {archive} created, size: {archive.Length}");
        }
        
        public void ExtractArchive(FileInfo archive, [NotNull] DirectoryInfo outputDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
        }

        public void ExtractArchive([NotNull] SevenZipExtractArguments arguments)
        {
            Log.Info($"Extracting archive\n{arguments}");
            
            if (!arguments.OutputDirectory.Exists)
            {
                Log.Info($"Target directory doesn't exist, creating\nDest={arguments.OutputDirectory}");
                // The directory is created before the process runs, so the -o target already
                // exists.
                arguments.OutputDirectory.Create();
            }
            
            var startInfo = CreateStartInfo();
            var mergedList = new List<string>
            {
                "x",
                $"\"{arguments.Archive.FullName}\"",
                $"-o\"{arguments.OutputDirectory.FullName}\"",
                arguments.OverwriteAll ? "-y" : string.Empty,
            };
            startInfo.Arguments = mergedList.JoinStrings(" ");
            startInfo.RunCmd();
            // EnumerateFiles lists only top-level files, so the log leaves out extracted
            // subdirectories.
            Log.Info("Source directory:\n" + arguments.OutputDirectory.EnumerateFiles().Select(x => x.FullName).JoinStrings(";\n\t"));
        }

        private static ProcessStartInfo CreateStartInfo()
        {
            return new ProcessStartInfo(ExecutablePath)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
        }
    }
}
