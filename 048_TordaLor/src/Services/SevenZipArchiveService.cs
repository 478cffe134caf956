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
    /// Runs the bundled command-line archiver hidden to pack files into an archive or unpack one
    /// into a folder.
    /// </summary>
    internal sealed class SevenZipArchiveService : ISevenZipWrapper
    {
        private static readonly IFluentLog Log = typeof(SevenZipArchiveService).PrepareLogger();

        /// <summary>
        /// Resolved once, against the application's base directory rather than the working
        /// directory, so the tool is found wherever the process is started from.
        /// </summary>
        private static readonly string SevenZipExePath =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceStringLookup.LookupString(12730));

        public void AddToArchive(FileInfo outputArchive, IReadOnlyList<FileInfo> files)
        {
            Log.Info(
                ResourceStringLookup.LookupString(10248) + outputArchive + ResourceStringLookup.LookupString(15859) +
                files.Select(file => $"{file.Name}{ResourceStringLookup.LookupString(10277)}{file.Length}{ResourceStringLookup.LookupString(9169)}")
                    .JoinStrings(ResourceStringLookup.LookupString(13747)));

            // The default string comparer is ordinal and case-sensitive, so paths differing only
            // in case count as different files.
            var uniqueFileNames = files.Select(file => file.FullName).ToHashSet();
            // Duplicates only cause a warning; each path is still passed once.
            if (uniqueFileNames.Count != files.Count)
            {
                Log.Warn(ResourceStringLookup.LookupString(13744) +
                         files.Select(file => file.FullName));
            }

            var startInfo = PrepareStartInfo();
            var arguments = new List<string>
            {
                ResourceStringLookup.LookupString(13776),
                ResourceStringLookup.LookupString(13790),
                ResourceStringLookup.LookupString(13784) + outputArchive.FullName + ResourceStringLookup.LookupString(13784)
            };

            // HashSet order is unspecified, so files may reach the tool in a different order than
            // given.
            uniqueFileNames.Select(fileName => ResourceStringLookup.LookupString(8725) + fileName + ResourceStringLookup.LookupString(8725))
                .ForEach(arguments.Add);

            startInfo.Arguments = arguments.JoinStrings(ResourceStringLookup.LookupString(13766));
            ProcessHelper.RunCmd(startInfo);

            // FileInfo caches its state; without Refresh, Exists and Length would reflect the
            // moment before the tool ran.
            outputArchive.Refresh();
            if (!outputArchive.Exists)
            {
                throw new FileNotFoundException(ResourceStringLookup.LookupString(13796) + outputArchive + ResourceStringLookup.LookupString(13373));
            }

            Log.Info(ResourceStringLookup.LookupString(13403) + outputArchive + ResourceStringLookup.LookupString(13411) +
                     outputArchive.Length + ResourceStringLookup.LookupString(13418));
        }

        public void ExtractArchive(FileInfo inputArchive, DirectoryInfo outputDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(inputArchive, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments args)
        {
            Log.Info(ResourceStringLookup.LookupString(13107) + args);
            if (!args.OutputDirectory.Exists)
            {
                Log.Info(ResourceStringLookup.LookupString(13173) + args.OutputDirectory);
                args.OutputDirectory.Create();
            }

            var startInfo = PrepareStartInfo();
            var arguments = new List<string>
            {
                ResourceStringLookup.LookupString(13205),
                ResourceStringLookup.LookupString(13268) + args.Archive.FullName + ResourceStringLookup.LookupString(13268),
                ResourceStringLookup.LookupString(13291) + args.OutputDirectory.FullName + ResourceStringLookup.LookupString(13268),
                args.OverwriteAll ? ResourceStringLookup.LookupString(13004) : string.Empty
            };

            startInfo.Arguments = arguments.JoinStrings(ResourceStringLookup.LookupString(13047));
            ProcessHelper.RunCmd(startInfo);

            // Lists only the top level of the output folder, including files that were there
            // before extraction.
            Log.Info(ResourceStringLookup.LookupString(13045) +
                     args.OutputDirectory.EnumerateFiles()
                         .Select(file => $"{file.Name}{ResourceStringLookup.LookupString(15715)}{file.Length}{ResourceStringLookup.LookupString(8766)}")
                         .JoinStrings(ResourceStringLookup.LookupString(12569)));
        }

        /// <summary>
        /// Redirection works only with UseShellExecute false, the default on .NET 7.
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
