/*
 * Runs a bundled 7z.exe from the Data folder under the application's base directory as a hidden
 * child process to create or extract archives. Both operations take a fresh ProcessStartInfo from
 * GetStartInfo, join the 7z switches and quoted paths into one command line and hand it to
 * ProcessHelper.RunCmd. Adding then checks that the archive now exists; extracting creates the
 * output folder first and afterwards logs the files it finds there.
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
        private static readonly string SevenZipExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data/7z.exe");

        public void AddToArchive(FileInfo archive, IReadOnlyList<FileInfo> files)
        {
            Log.Info($"Adding files to 7z archive, archive: {archive}\n{files.Select(x => $"{x} ({x.Length.GetHumanReadableSize()})").JoinStrings("\n")}");

            // The set drops repeated paths, so a duplicate is logged as a warning but passed to 7z
            // only once.
            var filesNames = files.Select(x => x.FullName).ToHashSet();
            if (filesNames.Count != files.Count)
            {
                Log.Warn($"Files contain duplicated names: {files.Select(x => x.FullName)}");
            }
            
            var startInfo = GetStartInfo();
            // Paths are wrapped in quotes so that names containing spaces stay single arguments.
            var arguments = new List<string>
            {
                "a",
                "-ms",
                $"\"{archive.FullName}\"",
            };
            filesNames
                .Select(x => $"\"{x}\"")
                .ForEach(arguments.Add);
            
            startInfo.Arguments = arguments.JoinStrings(" ");

            ProcessHelper.RunCmd(startInfo);

            // FileInfo caches Exists and Length, so without Refresh a newly written archive could
            // still read as missing.
            archive.Refresh();
            if (!archive.Exists)
            {
                throw new FileNotFoundException($"Process completed without errors, but resulting archive was not found (while checked '{archive}')");
            }

            Log.Info($"Archive saved to {archive}, size: {archive.Length}");
        }

        public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
        {
            ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
        }

        public void ExtractArchive(SevenZipExtractArguments arguments)
        {
            Log.Info($"Extracting 7z archive with args: {arguments}");
            if (!arguments.OutputDirectory.Exists)
            {
                Log.Info($"Directory doesn't exist, creating: {arguments.OutputDirectory}");
                arguments.OutputDirectory.Create();
            }
            
            var startInfo = GetStartInfo();
            // "x" extracts keeping folder paths; when OverwriteAll is false an empty string is
            // added instead of "-aoa", leaving only an extra space.
            var cmdArguments = new List<string>
            {
                "x",
                $"\"{arguments.Archive.FullName}\"",
                $"-o\"{arguments.OutputDirectory.FullName}\"",
                arguments.OverwriteAll ? "-aoa" : string.Empty,
            };
            
            startInfo.Arguments = cmdArguments.JoinStrings(" ");

            ProcessHelper.RunCmd(startInfo);
            // EnumerateFiles lists only the top level of the output folder, so files inside
            // subfolders are not logged.
            Log.Info("Resulting archive contents:\n" + arguments.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length})").JoinStrings("\n"));
        }

        private static ProcessStartInfo GetStartInfo()
        {
            return new ProcessStartInfo(SevenZipExePath)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
        }
    }
}
