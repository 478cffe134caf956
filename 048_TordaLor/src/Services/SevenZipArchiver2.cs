/*
 * Runs the 7z.exe that sits beside the application to create and extract archives. Each public
 * method builds a list of arguments with quoted paths, sets them on a fresh hidden
 * ProcessStartInfo that redirects output and error, and passes it to ProcessHelper.RunCmd. Both
 * creation methods then refresh the output FileInfo and throw if no file exists. Extraction
 * creates the target directory first and afterwards logs the files it finds there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipArchiver2 : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipArchiver2).PrepareLogger();

    /// <summary>
    /// Resolved against the application base directory rather than the working directory, so the
    /// executable must be deployed next to the binaries.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

    public void AddToArchive(FileInfo outputArchive, IReadOnlyList<FileInfo> inputFiles)
    {
        Log.Info($"Creating 7z archive {outputArchive} from {inputFiles.Select(x => x.FullName).JoinStrings("; ")}");

        // Removes duplicate full paths, so three inputs with two identical paths give a set of
        // two, a warning is logged, and that path reaches 7z only once.
        var validFiles = inputFiles.Select(x => x.FullName).ToHashSet();
        if (validFiles.Count != inputFiles.Count)
        {
            Log.Warn($"Input files does not contain unique file names: {inputFiles.Select(x => x.FullName).JoinStrings("; ")}");
        }
            
        var startInfo = GetSevenZipStartInfo();

        var arguments = new List<string>
        {
            "a", // Action = archive
            "-t7z",  // Archive type = 7zip
            $"\"{outputArchive.FullName}\"", // Output archive
        };
        validFiles.Select(x => $"\"{x}\"").ForEach(arguments.Add);
        startInfo.Arguments = arguments.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);

        // FileInfo caches Exists and Length from before the process ran, so without Refresh a
        // newly created archive would still read as missing.
        outputArchive.Refresh();
        if (!outputArchive.Exists)
        {
            throw new FileNotFoundException($"Failed to create archive using 7-zip executable, output file {outputArchive} does not exist");
        }
        Log.Info($"Archive {outputArchive} has been created, size: {outputArchive.Length}");
    }
        
    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }
        
    public void ExtractArchive(SevenZipExtractArguments archive)
    {
        Log.Info($"Extracting 7z archive {archive}");

        if (!archive.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory {archive.OutputDirectory}");
            archive.OutputDirectory.Create();
        }
            
        var startInfo = GetSevenZipStartInfo();

        // The "e" action puts every file straight into the output directory, without the archive's
        // folder structure. When OverwriteAll is false, an empty string stands in for the switch
        // and only adds a trailing space to the joined arguments.
        var arguments = new List<string>
        {
            "e", // Action = extract
            $"\"{archive.Archive.FullName}\"", // Source 
            $"-o\"{archive.OutputDirectory.FullName}\"", // Output path
            archive.OverwriteAll ? "-aoa" : string.Empty,
        };
            
        startInfo.Arguments = arguments.JoinStrings(" ");

        ProcessHelper.RunCmd(startInfo);
        Log.Info($"Extracted files:\n\t{archive.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings(",\n\t")}");
    }

    public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo output, CompressionLevel compression = CompressionLevel.NoCompression)
    {
        Log.Info($"Creating 7z archive from {sourceDirectory.FullName} folder, output: {output.FullName}");
        if (!sourceDirectory.Exists)
        {
            throw new DirectoryNotFoundException($"Directory does not exist: {sourceDirectory.FullName}");
        }

        var startInfo = GetSevenZipStartInfo();

        // SmallestSize or any other unlisted level falls back to -mx0, the same as NoCompression,
        // which stores the files uncompressed.
        string compressionLevel = compression switch
        {
            CompressionLevel.Fastest => "-mx1",
            CompressionLevel.Optimal => "-mx9",
            CompressionLevel.NoCompression => "-mx0",
            _ => "-mx0"
        };
            
        var arguments = new List<string>()
        {
            "a",
            compressionLevel,
            $"\"{output.FullName}\"",
            $"\"{Path.Combine(sourceDirectory.FullName, "*.*")}\"",
        };

        startInfo.Arguments = arguments.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        output.Refresh();
        if (!output.Exists)
        {
            throw new FileNotFoundException($"Failed to create 7zip archive at {output.FullName}");
        }
        Log.Info($"Created 7z archive {output.FullName}, size: {output.Length}");
    }

    private static ProcessStartInfo GetSevenZipStartInfo()
    {
        // Each call returns a new instance, so arguments set by one method never carry over to
        // another.
        return new ProcessStartInfo(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
