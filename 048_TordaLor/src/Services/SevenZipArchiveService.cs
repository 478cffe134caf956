/*
 * Creates archives from files and extracts archives into directories by running an external
 * executable from the application's base directory. Each operation builds a list of argument
 * strings, joins them into one command line on a fresh hidden ProcessStartInfo, and hands it to
 * ProcessHelper.RunCmd. Creation then checks that the archive file exists. Extraction creates the
 * output directory beforehand and logs the files it finds there afterwards.
 */
namespace TordaLor.Services
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Logging;
    using Scaffolding;

    /// <summary>
    /// Holds no per-instance state, so every call reads only the static logger and executable path.
    /// </summary>
    internal sealed class SevenZipArchiveService : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipArchiveService).PrepareLogger();

        /// <summary>
        /// Resolved once against the application base directory rather than the working directory,
        /// so the executable is found wherever the process was started from.
        /// </summary>
        private static readonly string SevenZipExePath =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceStrings.GetString(12730));

        public void AddToArchive(FileInfo outputArchive, IReadOnlyList<FileInfo> files)
        {
            Log.Info(
                ResourceStrings.GetString(10248) + outputArchive + ResourceStrings.GetString(15859) +
                files.Select(file => $"{file.Name}{ResourceStrings.GetString(10277)}{file.Length}{ResourceStrings.GetString(9169)}")
                    .JoinStrings(ResourceStrings.GetString(13747)));

            // Duplicates are detected by full path, and this set also supplies the file arguments,
            // so a repeated file is passed only once: three entries with two identical paths give
            // a count of 2 against 3, a warning, and two file arguments.
            var uniqueFileNames = files.Select(file => file.FullName).ToHashSet();
            if (uniqueFileNames.Count != files.Count)
            {
                Log.Warn(ResourceStrings.GetString(13744) +
                         files.Select(file => file.FullName));
            }

            var startInfo = PrepareStartInfo();
            var arguments = new List<string>
            {
                ResourceStrings.GetString(13776),
                ResourceStrings.GetString(13790),
                ResourceStrings.GetString(13784) + outputArchive.FullName + ResourceStrings.GetString(13784)
            };

            // Each path is placed between two copies of the same resource string, as the output
            // archive path is above.
            uniqueFileNames.Select(fileName => ResourceStrings.GetString(8725) + fileName + ResourceStrings.GetString(8725))
                .ForEach(arguments.Add);

            startInfo.Arguments = arguments.JoinStrings(ResourceStrings.GetString(13766));
            ProcessHelper.RunCmd(startInfo);

            // Refresh is needed because FileInfo caches Exists and Length, and a snapshot taken
            // before the run would report the new archive as missing or give a stale size.
            outputArchive.Refresh();
            if (!outputArchive.Exists)
            {
                throw new FileNotFoundException(ResourceStrings.GetString(13796) + outputArchive + ResourceStrings.GetString(13373));
            }

            Log.Info(ResourceStrings.GetString(13403) + outputArchive + ResourceStrings.GetString(13411) +
                     outputArchive.Length + ResourceStrings.GetString(13418));
        }

        public void ExtractArchive(FileInfo inputArchive, DirectoryInfo outputDirectory)
        {
            // Packs the pair into SevenZipExtractArguments so both overloads share one
            // implementation.
            ExtractArchive(new SevenZipExtractArguments(inputArchive, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments args)
        {
            Log.Info(ResourceStrings.GetString(13107) + args);
            // The directory is created before the run so the executable is always given an
            // existing target.
            if (!args.OutputDirectory.Exists)
            {
                Log.Info(ResourceStrings.GetString(13173) + args.OutputDirectory);
                args.OutputDirectory.Create();
            }

            var startInfo = PrepareStartInfo();
            var arguments = new List<string>
            {
                ResourceStrings.GetString(13205),
                ResourceStrings.GetString(13268) + args.Archive.FullName + ResourceStrings.GetString(13268),
                ResourceStrings.GetString(13291) + args.OutputDirectory.FullName + ResourceStrings.GetString(13268),
                args.OverwriteAll ? ResourceStrings.GetString(13004) : string.Empty
            };

            startInfo.Arguments = arguments.JoinStrings(ResourceStrings.GetString(13047));
            ProcessHelper.RunCmd(startInfo);

            // EnumerateFiles lists only the top level of the directory, so files extracted into
            // subfolders are not logged, while files already there before extraction are.
            Log.Info(ResourceStrings.GetString(13045) +
                     args.OutputDirectory.EnumerateFiles()
                         .Select(file => $"{file.Name}{ResourceStrings.GetString(15715)}{file.Length}{ResourceStrings.GetString(8766)}")
                         .JoinStrings(ResourceStrings.GetString(12569)));
        }

        /// <summary>
        /// Each call returns a new instance, so arguments set by one operation never carry over to
        /// another.
        /// </summary>
        private static ProcessStartInfo PrepareStartInfo()
        {
            return new ProcessStartInfo(SevenZipExePath)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
        }
    }
}
