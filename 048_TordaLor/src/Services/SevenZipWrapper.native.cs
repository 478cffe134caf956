/*
 * Runs the bundled 7-Zip command-line executable as a hidden child process to add files to an
 * archive or extract one into a directory. Each operation builds quoted arguments, takes a
 * start-info from the shared factory, passes it to ProcessHelper.RunCmd, then checks or logs the
 * result on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
    private static readonly string sevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources\7za.exe");

    public SevenZipWrapper()
    {
    }

    public void AddToArchive([NotNull] FileInfo archive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding files to archive {archive}: {files.Select(x => $"\"{x.Name}\"[{x.Length}]").JoinStrings(", ")}");
            
        // The set drops repeated full paths so each is passed once, e.g. three files where two
        // share a path give a set of two and a warning.
        var fileNames = files.Select(x => x.FullName).ToHashSet();
        if (fileNames.Count != files.Count)
        {
            Log.Warn($"Some of the files have collisions - unique names: {files.Select(x => x.FullName)}");
        }
 
        var psi = CreateProcessStartInfo();
        // "a" adds to the archive and "-y" answers yes to prompts; quoting keeps paths with spaces
        // intact.
        var arguments = new List<string> { "a", "-y", $"\"{archive.FullName}\"" };
        fileNames.Select(x => $"\"{x}\"").ForEach(arguments.Add);

        psi.Arguments = arguments.JoinStrings(" ");
            
        ProcessHelper.RunCmd(psi);

        // FileInfo caches Exists and Length from before 7-Zip ran, so it must be refreshed first.
        archive.Refresh();
        if (!archive.Exists)
        {
            throw new FileNotFoundException($"7zip didn't create archive {archive}");
        }

        Log.Info($"Successfully created archive {archive}, archive size: {archive.Length}");
    }

    public void ExtractArchive([NotNull] FileInfo archive, [NotNull] DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }
        
    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"Extracting archive: {args}");
            
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"Creating directory: {args.OutputDirectory}");
            args.OutputDirectory.Create();
        }

        var psi = CreateProcessStartInfo();

        // "x" extracts keeping folder paths; -aoa overwrites existing files, -aos skips them.
        var arguments = new List<string> { "x", $"\"{args.Archive.FullName}\"", $"-o\"{args.OutputDirectory.FullName}\"", args.OverwriteAll ? "-aoa" : "-aos" };

        psi.Arguments = arguments.JoinStrings(" ");
            
        ProcessHelper.RunCmd(psi);

        // EnumerateFiles does not recurse, so only top-level extracted files are listed.
        Log.Info($"Extracted files: {args.OutputDirectory.EnumerateFiles().Select(x => $"\"{x.Name}\"[{x.Length}]").JoinStrings(", ")}");
    }

    private static ProcessStartInfo CreateProcessStartInfo()
    {
        return new ProcessStartInfo(sevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
