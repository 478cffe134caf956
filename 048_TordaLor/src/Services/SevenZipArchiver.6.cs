/*
 * Drives the bundled 7z.exe tool to pack files into an archive and to unpack an archive into a
 * directory. Each operation takes fresh start settings from PrepareProcess, builds a space-joined
 * argument string with quoted paths, runs it through ProcessHelper.RunCmd, and logs the result.
 * Packing then checks that the archive exists and throws FileNotFoundException if it does not.
 * Unpacking first creates the output directory when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SevenZipArchiver : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipArchiver).PrepareLogger();
        /// <summary>
        /// Resolved against the application base directory, so the tool is found whatever the
        /// current working directory is.
        /// </summary>
        private static readonly string ExecutableFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7Zip/7z.exe");

        public void AddToArchive(
            [NotNull] FileInfo archive,
            [NotNull] IReadOnlyList<FileInfo> files)
        {
            Log.Info($"Adding files to archive {archive}: {files.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(";")}");

            // The set holds distinct full paths. With three inputs where two share a path, it has
            // two entries, so the counts differ, the warning fires, and 7-Zip receives the
            // repeated path once.
            var errorFiles = files.Select(x => x.FullName).ToHashSet();
            if (errorFiles.Count != files.Count)
            {
                Log.Warn($"Multiple files have the same names, these should be moved into subdirectories: {files.Select(x => x.FullName).JoinStrings(";")}");
            }

            var process = PrepareProcess();
            var args = new List<string>
            {
                "a",
                "-y",
                $"\"{archive.FullName}\"",
            };
            errorFiles.Select(x => $"\"{x}\"").ForEach(args.Add);
            process.Arguments = args.JoinStrings(" ");
            ProcessHelper.RunCmd(process);
            // FileInfo caches Exists and Length, so without a refresh the check below would see
            // the state from before the tool ran.
            archive.Refresh();

            if (!archive.Exists)
            {
                throw new FileNotFoundException($"Failed to add files to archive {archive}: archive was not created");
            }

            Log.Info($"Added files to archive {archive} (new archive size:{archive.Length}b)");
        }

        public void ExtractArchive([NotNull] FileInfo archive, [NotNull] DirectoryInfo outputDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments args)
        {
            Log.Info($"Extract arguments: {args}");
            if (!args.OutputDirectory.Exists)
            {
                Log.Info($"Output directory doesn't exist ({args.OutputDirectory})");
                args.OutputDirectory.Create();
            }

            var process = PrepareProcess();
            var processArgs = new List<string>
            {
                "x",
                $"\"{args.Archive.FullName}\"",
                $"-o\"{args.OutputDirectory.FullName}\"",
                args.OverwriteAll ? "-y" : string.Empty,
            };
            process.Arguments = processArgs.JoinStrings(" ");
            ProcessHelper.RunCmd(process);
            // Only files directly in the output directory are listed, not those in subdirectories.
            Log.Info("Archive successfully unpacked, content:\n" + args.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name}, size = {x.Length}b").JoinStrings("\n"));
        }

        private static ProcessStartInfo PrepareProcess()
        {
            var processStartInfo = new ProcessStartInfo(ExecutableFile)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            return processStartInfo;
        }
    }
}
