/*
 * Drives an external 7z.exe, found in the application's base directory, to add files into an
 * archive and to extract an archive into a directory. Each operation builds a hidden-window
 * ProcessStartInfo, joins quoted paths and switches into one argument string, runs it through
 * ProcessHelper.RunCmd and then logs the outcome. Adding removes repeated paths first and
 * afterwards requires that the archive file exists.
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
    // .NET/C# Standard can't remove files from .ZIP archives
    // https://stackoverflow.com/questions/37970906/.net-c-standard-can-t-remove-files-from-.zip-archives
    // https://sevenzip.osdn.jp/chm/cmdline/commands/delete.htm
    internal sealed class SevenZipWrapper : ISevenZipWrapper
    {
        public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> filesToCompressList)
        {
            log.Info($"Files to compress into {archive}: {filesToCompressList.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings()}");
            // ToHashSet drops repeated full paths so each file is passed once; three inputs with
            // two identical paths give two path arguments and trigger the warning below.
            var fullNamesList = filesToCompressList.Select(x => x.FullName).ToHashSet();
            if (fullNamesList.Count != filesToCompressList.Count)
            {
                log.Warn($"Detected duplicating entries: {filesToCompressList.Select(x => x.FullName).JoinStrings()}");
            }
            var processStartInfo = Create7ZipProcessStartInfo();
            // Paths are wrapped in double quotes so a path containing spaces stays one argument
            // when the list is joined with spaces.
            var arguments = new List<string>
            {
                "u",
                "-ms=off",//  -ms[={Switch}]: Enable or disable solid mode. This switch can have an optional parameter {Switch} that can be:.
                $"\"{archive.FullName}\"",
            };
            fullNamesList
                .Select(x => $"\"{x}\"")
                .ForEach(arguments.Add);

            processStartInfo.Arguments = arguments.JoinStrings(" ");

            ProcessHelper.RunCmd(processStartInfo);
            
            // FileInfo caches Exists and Length, so without Refresh the check and the logged size
            // would describe the file as it was before 7-Zip ran.
            archive.Refresh();
            
            if (!archive.Exists)
            {
                throw new FileNotFoundException($"Couldn't find updated file size info for {archive}, file does not exist");
            }

            log.Info($"Successfully created updated archive at {archive}, {archive.Length} bytes");
        }

        public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments extractArguments)
        {
            log.Info($"Extracting archive with arguments {extractArguments}");
            if (!extractArguments.OutputDirectory.Exists)
            {
                log.Info($"Output directory {extractArguments.OutputDirectory} does not exist");
                // The directory is created before 7-Zip starts so the -o target is already there.
                extractArguments.OutputDirectory.Create();
            }
            
            var processStartInfo = Create7ZipProcessStartInfo();
            var arguments = new List<string>
            {
                "x",
                $"\"{extractArguments.Archive.FullName}\"",
                $"-o\"{extractArguments.OutputDirectory.FullName}\"",
                extractArguments.OverwriteAll ? "-y" : string.Empty,
            };
            
            processStartInfo.Arguments = arguments.JoinStrings(" ");
            
            ProcessHelper.RunCmd(processStartInfo);

            // EnumerateFiles lists only the top level of the output directory, so files extracted
            // into subfolders are not shown.
            log.Info($"Successfully extracted archive into directory {extractArguments.OutputDirectory}, content:\n{extractArguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings()}");
        }

        private static ProcessStartInfo Create7ZipProcessStartInfo()
        {
            // No console window is shown, and both output streams are redirected instead of
            // printed.
            return new ProcessStartInfo(SevenZipHome)
            {
                WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true,
            };
        }

        private static readonly IFluentLog log = typeof(SevenZipWrapper).PrepareLogger();
        /// <summary>
        /// Resolved once, relative to the application's base directory rather than the current
        /// working directory.
        /// </summary>
        private static readonly string SevenZipHome = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
    }
}
