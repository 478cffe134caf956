/*
 * Runs the 7z.exe found in the application's base directory as a hidden child process to create or
 * extract archives. Both operations get their start info from one factory, join quoted arguments
 * into a single command line and pass it to ProcessHelper.RunCmd. Archiving deletes any existing
 * target first and then requires that the file exists afterwards. Extraction creates the output
 * directory when needed and logs the files it then holds.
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
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
        private static readonly string SevenZipPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

        public void AddToArchive(FileInfo sevenZipPath, IReadOnlyList<FileInfo> pluginNew)
        {
            Log.Info($"Creating archive {sevenZipPath}\nFiles to pack:\n{pluginNew.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n")}");
            // Keys on full paths, so a file listed twice is packed only once; duplicates only
            // produce a warning.
            var distinct = pluginNew.Select(x => x.FullName).ToHashSet();
            if (distinct.Count != pluginNew.Count)
            {
                Log.Warn($"Duplicates found in list of files: {pluginNew.Select(x => x.FullName)}");
            }
            var outputBuilder = SevenZipWrapper.CreateProcessStartInfo();

            var archivationOptions = new List<string>
            {
                "a", // Add to archive...
                @"-ms=on",
                $"\"{sevenZipPath.FullName}\"",
            };
            
            // Each path is wrapped in quotes so that a path with spaces stays a single argument.
            distinct.Select(x => $"\"{x}\"").ForEach(archivationOptions.Add);
            outputBuilder.Arguments = string.Join(" ", archivationOptions);
            // FileInfo caches its state, so it is refreshed before Exists is read; deleting the
            // old file means the "a" command starts a new archive instead of adding to an old one.
            sevenZipPath.Refresh();
            if (sevenZipPath.Exists)
            {
                sevenZipPath.Delete();
            }

            ProcessHelper.RunCmd(outputBuilder);
            // Refreshed again so that Exists reports what the 7z run actually produced.
            sevenZipPath.Refresh();
            
            if (!sevenZipPath.Exists)
            {
                throw new FileNotFoundException($"File {sevenZipPath} not found");
            }
            Log.Info($"Archive with output plugin created {sevenZipPath}, byte length: {sevenZipPath.Length}");
        }

        public void ExtractArchive(FileInfo archivePath, DirectoryInfo destinationFolder) => ExtractArchive(new SevenZipExtractArguments(archivePath, destinationFolder));

        public void ExtractArchive(SevenZipExtractArguments arguments)
        {
            Log.Info($"Extracting archive: {arguments}");
            
            if (!arguments.OutputDirectory.Exists)
            {
                Log.Info($"Creating output directory {arguments.OutputDirectory}");
                arguments.OutputDirectory.Create();
            }

            var outputBuilder = SevenZipWrapper.CreateProcessStartInfo();

            var unarchiveOptions = new List<string>
            {
                "x", // extract from archive
                $"\"{arguments.Archive.FullName}\"",
                $"-o\"{arguments.OutputDirectory.FullName}\"",
                arguments.OverwriteAll ? "-aoa" : string.Empty
            };

            outputBuilder.Arguments = string.Join(" ", unarchiveOptions);
            ProcessHelper.RunCmd(outputBuilder);
            // EnumerateFiles lists only the top level of the output directory, so files in
            // extracted subfolders are not logged.
            Log.Info($"Extracted files:\n{arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n")}");
        }

        private static ProcessStartInfo CreateProcessStartInfo() => new ProcessStartInfo(SevenZipPath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
