/*
 * Drives the bundled 7z.exe that sits next to the application to pack a list of files, pack a
 * whole folder, or unpack an archive. Each public method builds a space-joined argument string on
 * a fresh hidden ProcessStartInfo and hands it to RunCmd. The two packing methods delete any
 * existing target first, then check afterwards that the archive exists and throw
 * FileNotFoundException if it does not. Outcomes and file sizes go to the class logger.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Disposables;
using Newtonsoft.Json;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services
{
    internal sealed class SevenZipWrapper2 : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipWrapper2).PrepareLogger();

        /// <summary>
        /// Resolved against the application base directory rather than the current working
        /// directory.
        /// </summary>
        private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

        public void AddToArchive(FileInfo outputFileName, IReadOnlyList<FileInfo> filesToAdd)
        {
            Log.Info($"Compressing {outputFileName} from {filesToAdd.Select(BuildFileSummary).JoinStrings("\n\t")}");
            // Duplicates are collapsed by full path and only produce a warning. For example, three
            // inputs where two share a path give a set of two, so a warning is logged and two
            // paths are passed.
            var uniqueFiles = new HashSet<string>(filesToAdd.Select(x => x.FullName));
            if (uniqueFiles.Count != filesToAdd.Count)
            {
                Log.Warn($"Duplicate entities found:\n{string.Join("\n", filesToAdd.Select(x => x.FullName))}");
            }
            var run = PrepareProcessStartInfo();
            var args = new List<string>
            {
                "a",
                "-bsp1",
                string.Concat("\"", outputFileName.FullName, "\"")
            };
            // Each path is wrapped in quotes so that paths containing spaces stay single
            // arguments.
            uniqueFiles.Select(x => "\"" + x + "\"").ForEach(args.Add);
            run.Arguments = string.Join(' ', args);
            // FileInfo caches Exists, so Refresh is needed first. Deleting the old file stops the
            // "a" command from adding to a previous archive.
            outputFileName.Refresh();
            if (outputFileName.Exists)
            {
                outputFileName.Delete();
            }
            run.RunCmd();
            // A second Refresh lets the code see the file the process created, and gives the
            // correct Length for the log below.
            outputFileName.Refresh();
            if (!outputFileName.Exists)
            {
                throw new FileNotFoundException($"Failed to create 7z archive {outputFileName}, produced file does not exist");
            }
            Log.Info($"Successfully created archive {outputFileName}, size: {outputFileName.Length}");
        }

        public void ExtractArchive(
            FileInfo archive,
            DirectoryInfo outputDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments arguments)
        {
            Log.Info($"Extracting file: {arguments}");
            // The target folder is created up front, so extraction always has somewhere to write.
            if (!arguments.OutputDirectory.Exists)
            {
                Log.Info($"Creating output directory: {arguments.OutputDirectory}");
                arguments.OutputDirectory.Create();
            }
            var run = PrepareProcessStartInfo();
            // When OverwriteAll is false, the empty element still adds a trailing space after
            // joining, which is harmless.
            var args = new List<string>
            {
                "x",
                string.Concat("\"", arguments.Archive.FullName, "\""),
                string.Concat("-o\"", arguments.OutputDirectory.FullName, "\""),
                arguments.OverwriteAll ? "-y" : string.Empty
            };
            run.Arguments = string.Join('\u0020', args);
            run.RunCmd();
            // EnumerateFiles lists only the top level of the output folder, and this includes any
            // files that were already there.
            Log.Info("Extraction complete, files:\n" + arguments.OutputDirectory.EnumerateFiles().Select(BuildFileDetails).JoinStrings("\n"));
        }

        public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo archiveFile, CompressionLevel level = CompressionLevel.NoCompression)
        {
            Log.Info($"Compressing folder {sourceDirectory.FullName} into {archiveFile.FullName}");
            if (!sourceDirectory.Exists)
            {
                throw new DirectoryNotFoundException($"Archive source directory does not exist: {sourceDirectory.FullName}");
            }
            var run = PrepareProcessStartInfo();
            // Fastest and NoCompression map to the same store-only switch, -mx0. Optimal selects
            // 7z with LZMA2 at level 9, and any other value sets only multithreading.
            string compressionLevel = level switch
            {
                CompressionLevel.Fastest => "-mx0 -mmt",
                CompressionLevel.Optimal => "-t7z -m0=lzma2 -mx=9 -aoa -mfb=64 -md=32m -ms=on -mmt",
                CompressionLevel.NoCompression => "-mx0 -mmt",
                _ => "-mmt",
            };
            string dummy = compressionLevel;
            List<string> command;

            {
                command = new List<string>() {
                    "a",
                    dummy,
                    '\"' + archiveFile.FullName  + '\"',
                    '\"' + Path.Combine(sourceDirectory.FullName, "*") + '\"',
                    "-bsp1",
                };

                run.Arguments = string.Join(' ', command);
            }

            // Same refresh-then-delete step as in AddToArchive, so the archive is built fresh
            // rather than merged into an older one.
            archiveFile.Refresh();
            if (archiveFile.Exists)
            {
                archiveFile.Delete();
            }
            run.RunCmd();
            archiveFile.Refresh();

            if (!archiveFile.Exists)
            {
                throw new FileNotFoundException($"Failed to create 7z archive: {archiveFile.FullName}");
            }

            Log.Info($"Successfully created new 7z archive at {archiveFile.FullName}, size: {archiveFile.Length}");
        }

        private static string BuildFileSummary(FileInfo file)
        {
            return $"{file.Name} ({file.Length}b)";
        }

        private static string BuildFileDetails(FileInfo file)
        {
            return $"{file.Name} ({file.Length}b)";
        }

        private static ProcessStartInfo PrepareProcessStartInfo()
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
