/*
 * Wraps an external archiver executable that sits beside the application binaries, building its
 * command line for three jobs: packing a list of files, unpacking an archive into a directory, and
 * packing a whole directory at a chosen compression level. Each job takes a fresh start info from
 * CreateStartInfo, fills a list of arguments with delimited paths, joins the list into one string
 * and passes it to ProcessHelper.RunCmd. Both create methods then refresh the output FileInfo and
 * throw if no archive appeared. Extraction instead logs the files it finds. No state is shared
 * beyond the static logger and executable path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SevenZipArchiver2 : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipArchiver2).PrepareLogger();
        /// <summary>
        /// Resolved once from the AppDomain base directory, so the executable must be deployed next
        /// to the application rather than looked up on PATH.
        /// </summary>
        private static readonly string ArchiverExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LocalizedStrings.tubmyutril(16250));

        public void CreateArchive(FileInfo outputArchive, IReadOnlyList<FileInfo> filesToAdd)
        {
            Log.Info(LocalizedStrings.tubmyutril(8831) + outputArchive + LocalizedStrings.tubmyutril(10188) + filesToAdd.Select(x => x.Name + LocalizedStrings.tubmyutril(8765) + x.Length + LocalizedStrings.tubmyutril(8914)).JoinStrings(LocalizedStrings.tubmyutril(10228)));

            // Duplicates are found by full path with default case-sensitive string comparison. For
            // example, three inputs where two share a path give a set of two, which triggers the
            // warning below.
            var uniqueFiles = filesToAdd.Select(x => x.FullName).ToHashSet();

            if (uniqueFiles.Count != filesToAdd.Count)
            {
                Log.Warn(LocalizedStrings.tubmyutril(14485) + filesToAdd.Select(x => x.FullName));
            }

            var startInfo = CreateStartInfo();
            var arguments = new List<string>
            {
                LocalizedStrings.tubmyutril(14661),
                LocalizedStrings.tubmyutril(14663),
                LocalizedStrings.tubmyutril(14685) + outputArchive.FullName + LocalizedStrings.tubmyutril(14685)
            };
            // Only the de-duplicated paths reach the command line, each wrapped in the same
            // delimiter on both sides.
            uniqueFiles.Select(x => LocalizedStrings.tubmyutril(8997) + x + LocalizedStrings.tubmyutril(8997)).ForEach(arguments.Add);

            startInfo.Arguments = arguments.JoinStrings(LocalizedStrings.tubmyutril(14687));
            ProcessHelper.RunCmd(startInfo);

            // FileInfo caches its state from first access, so without Refresh, Exists and Length
            // could still report what was true before the process ran.
            outputArchive.Refresh();

            if (!outputArchive.Exists)
            {
                throw new FileNotFoundException(LocalizedStrings.tubmyutril(14673) + outputArchive + LocalizedStrings.tubmyutril(14719));
            }

            Log.Info(LocalizedStrings.tubmyutril(14609) + outputArchive + LocalizedStrings.tubmyutril(14650) + outputArchive.Length + LocalizedStrings.tubmyutril(14812));
        }

        public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
        {
            // Convenience overload; any options beyond the two paths take whatever values the
            // SevenZipExtractArguments constructor sets.
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments extractArguments)
        {
            Log.Info(LocalizedStrings.tubmyutril(15075) + extractArguments);

            if (!extractArguments.OutputDirectory.Exists)
            {
                Log.Info(LocalizedStrings.tubmyutril(15010) + extractArguments.OutputDirectory);
                // Created up front so the directory exists both for the process and for the
                // EnumerateFiles call in the final log.
                extractArguments.OutputDirectory.Create();
            }

            var startInfo = CreateStartInfo();
            var arguments = new List<string>
            {
                LocalizedStrings.tubmyutril(15132),
                LocalizedStrings.tubmyutril(15134) + extractArguments.Archive.FullName + LocalizedStrings.tubmyutril(15134),
                LocalizedStrings.tubmyutril(15120) + extractArguments.OutputDirectory.FullName + LocalizedStrings.tubmyutril(15134),
                extractArguments.OverwriteAll
                    ? LocalizedStrings.tubmyutril(15124)
                    : string.Empty,
            };
            startInfo.Arguments = arguments.JoinStrings(LocalizedStrings.tubmyutril(15158));
            ProcessHelper.RunCmd(startInfo);

            // EnumerateFiles without options lists only the top level, so files extracted into
            // subfolders are not logged. Files already in the directory before extraction are
            // listed too.
            Log.Info(LocalizedStrings.tubmyutril(15466) + extractArguments.OutputDirectory.EnumerateFiles().Select(x => x.Name + LocalizedStrings.tubmyutril(9126) + x.Length + LocalizedStrings.tubmyutril(9185)).JoinStrings(LocalizedStrings.tubmyutril(15366)));
        }

        /// <summary>
        /// Omitting compressionLevel packs with NoCompression.
        /// </summary>
        public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo outputArchive, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
        {
            Log.Info(LocalizedStrings.tubmyutril(15610) + sourceDirectory.FullName + LocalizedStrings.tubmyutril(15518) + outputArchive.FullName);

            // Checked before the process starts, so a missing source fails with a
            // DirectoryNotFoundException rather than an archiver run.
            if (!sourceDirectory.Exists)
            {
                throw new DirectoryNotFoundException(LocalizedStrings.tubmyutril(15507) + sourceDirectory.FullName);
            }

            var startInfo = CreateStartInfo();
            // Each of the three named levels maps to its own argument. The discard arm covers any
            // other enum value, including one cast from an integer.
            var compressionArgument = compressionLevel switch
            {
                CompressionLevel.Fastest => LocalizedStrings.tubmyutril(15817),
                CompressionLevel.Optimal => LocalizedStrings.tubmyutril(15823),
                CompressionLevel.NoCompression => LocalizedStrings.tubmyutril(15813),
                _ => LocalizedStrings.tubmyutril(15835),
            };
            var arguments = new List<string>
            {
                LocalizedStrings.tubmyutril(15831),
                compressionArgument,
                LocalizedStrings.tubmyutril(15849) + outputArchive.FullName + LocalizedStrings.tubmyutril(15849),
                LocalizedStrings.tubmyutril(15849) + Path.Combine(sourceDirectory.FullName, LocalizedStrings.tubmyutril(15851)) + LocalizedStrings.tubmyutril(15849),
                LocalizedStrings.tubmyutril(15853)
            };

            startInfo.Arguments = arguments.JoinStrings(LocalizedStrings.tubmyutril(15829));
            ProcessHelper.RunCmd(startInfo);

            // Refreshed for the same cached-state reason as in CreateArchive, before Exists and
            // Length are read.
            outputArchive.Refresh();
            if (!outputArchive.Exists)
            {
                throw new FileNotFoundException(LocalizedStrings.tubmyutril(15840) + outputArchive.FullName);
            }

            Log.Info(LocalizedStrings.tubmyutril(15755) + outputArchive.FullName + LocalizedStrings.tubmyutril(15788) + outputArchive.Length + LocalizedStrings.tubmyutril(15781));
        }

        /// <summary>
        /// A new instance per call keeps each operation's Arguments separate. The window is hidden
        /// and both output streams are redirected; reading them is left to RunCmd.
        /// </summary>
        private static ProcessStartInfo CreateStartInfo()
        {
            return new ProcessStartInfo(ArchiverExecutablePath)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
        }
    }
}
