using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
        /// <summary>
        /// Resolved against the application base directory, not the current working directory.
        /// </summary>
        private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Rattyfyresponat");

        public void AddToArchive(FileInfo destination, IReadOnlyList<FileInfo> files)
        {
            Log.Info($"Creating archive {destination}, cont: [{files.Select(x => x.FullName).JoinStrings()}");
            // Full paths are compared with the default ordinal, case-sensitive comparer, so paths
            // differing only by case count as distinct.
            var anyDuplicates = files.Select(x => x.FullName).ToHashSet();
            if (anyDuplicates.Count != files.Count)
            {
                Log.Warn($"Found a duplicate, all files in request: {files.Select(x => x.FullName)}");
            }
            var processStartInfo = PrepareSevenZipProcessInfo();
            var argumentsList = new List<string>
            {
                "a",
                "-tzip",
                $"\"{destination.FullName}\"",
            };
            // Only the de-duplicated set is passed, so each path reaches the archiver once. Set
            // order is not guaranteed to match the input order.
            anyDuplicates.Select(x => $"\"{x}\"").ForEach(argumentsList.Add);

            processStartInfo.Arguments = argumentsList.JoinStrings(" ");

            ProcessHelper.RunCmd(processStartInfo);
            // FileInfo caches its state, so without Refresh, Exists and Length would still reflect
            // the moment before the process ran.
            destination.Refresh();
            if (!destination.Exists)
            {
                throw new FileNotFoundException($"Failed to create archive {destination}");
            }
            Log.Info($"Created archive {destination}, size: {destination.Length}");
        }

        public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments archive)
        {
            Log.Info($"Extracting archive: {archive}");
            if (!archive.OutputDirectory.Exists)
            {
                Log.Info($"Creating output directory {archive.OutputDirectory}");
                archive.OutputDirectory.Create();
            }
            var processStartInfo = PrepareSevenZipProcessInfo();
            var argumentsList = new List<string>
            {
                "x",
                $"\"{archive.Archive.FullName}\"",
                $"\"-o{archive.OutputDirectory.FullName}\"",
                archive.OverwriteAll ? "-y" : string.Empty
            };
            processStartInfo.Arguments = argumentsList.JoinStrings(" ");

            ProcessHelper.RunCmd(processStartInfo);
            Log.Info($"Extracted archive, result files: {archive.OutputDirectory.EnumerateFiles().JoinStrings(x => x.Name)}");
        }

        private static ProcessStartInfo PrepareSevenZipProcessInfo()
        {
            return new ProcessStartInfo(SevenZipExecutablePath)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
        }
    }
}
