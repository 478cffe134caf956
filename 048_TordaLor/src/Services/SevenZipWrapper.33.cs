/*
 * Runs an external archiver executable as a hidden child process, either to add files to an
 * archive or to extract an archive into a directory. Each operation gets a fresh ProcessStartInfo
 * from PrepareStartInfo, joins a list of argument strings into one command line and passes it to
 * ProcessHelper.RunCmd, logging before and after. Adding checks afterwards that the archive file
 * exists. Extracting first creates the output directory if it is missing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;
namespace TordaLor.Services
{
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
        {
            Log.Info(global::StringTable.GetString(33633) + archive + global::StringTable.GetString(36097) + (files.Select((file)=>file.Name + global::StringTable.GetString(33578) + file.Length + global::StringTable.GetString(33548)).JoinStrings(global::StringTable.GetString(36148))))
;            var uniqueFiles = files.Select((file)=>file.FullName).ToHashSet()
;            if (uniqueFiles.Count != files.Count)
            {
                // Duplicate full paths only trigger a warning; the hash set built above drops
                // them, so three inputs where two share a path yield two path arguments.
                Log.Warn(global::StringTable.GetString(36147) + (files.Select((file)=>file.FullName)))
;            }
            var startInfo = PrepareStartInfo()
;            var arguments = new List<string>
            {
                global::StringTable.GetString(36051),
                global::StringTable.GetString(36049),
                global::StringTable.GetString(36070) + archive.FullName + global::StringTable.GetString(36070)
            }
// Each unique path is wrapped in the same string on both sides and appended after the fixed
// arguments, in hash-set enumeration order.
;            uniqueFiles.Select((path)=>global::StringTable.GetString(33515) + path + global::StringTable.GetString(33515)).ForEach(arguments.Add)
;            startInfo.Arguments = arguments.JoinStrings(global::StringTable.GetString(35984))
;            ProcessHelper.RunCmd(startInfo); archive.Refresh();
            // The Refresh just before this check is needed because FileInfo caches its state;
            // without it, Exists and Length could report values from before the process ran.
            if (!archive.Exists)
            {
                throw new FileNotFoundException(global::StringTable.GetString(36013) + archive + global::StringTable.GetString(35508))
;            }
            Log.Info(global::StringTable.GetString(35340) + archive + global::StringTable.GetString(38266) + archive.Length + global::StringTable.GetString(38156));
        }
        public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
        {
            // Packs both values into SevenZipExtractArguments and delegates to the overload below.
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory))
;        }
        public void ExtractArchive(SevenZipExtractArguments args)
        {
            Log.Info(global::StringTable.GetString(38667) + args);
            if (!args.OutputDirectory.Exists)
            {
                Log.Info(global::StringTable.GetString(38509) + args.OutputDirectory);
                args.OutputDirectory.Create();
            }
            // When OverwriteAll is false the list still holds an empty string, so the joined
            // command line ends with a trailing separator.
            var startInfo = PrepareStartInfo()
;            var arguments = new List<string>
            {
                global::StringTable.GetString(40850),
                global::StringTable.GetString(40777) + args.Archive.FullName + global::StringTable.GetString(40777),
                global::StringTable.GetString(40820) + (args.OutputDirectory.FullName) + global::StringTable.GetString(40777),
                args.OverwriteAll ? global::StringTable.GetString(40732) : string.Empty
            }
;            startInfo.Arguments = arguments.JoinStrings(global::StringTable.GetString(40499))
;            ProcessHelper.RunCmd(startInfo);
            // EnumerateFiles does not recurse, so only top-level files of the output directory are
            // logged.
            Log.Info(global::StringTable.GetString(40497) + (args.OutputDirectory.EnumerateFiles().Select((file)=>file.Name + global::StringTable.GetString(35989) + file.Length + global::StringTable.GetString(36014)).JoinStrings(global::StringTable.GetString(39397))))
;        }
        /// <summary>
        /// Builds a new instance on every call, so the two operations never share argument state.
        /// </summary>
        private static ProcessStartInfo PrepareStartInfo()
        {
            return new ProcessStartInfo(SevenZipExecutablePath){
WindowStyle = ProcessWindowStyle.Hidden,
CreateNoWindow = true,
RedirectStandardOutput = true,
RedirectStandardError = true}
;        }
        /// <summary>
        /// The executable path below is fixed once, at type initialization, relative to the
        /// application's base directory.
        /// </summary>
        private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger()
;        private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, global::StringTable.GetString(39274))
;    }
}
