/*
 * Drives a 7z.exe command-line tool to create and extract archives. Each public operation builds a
 * list of quoted paths and switches, joins it with spaces into a new ProcessStartInfo from
 * CreateStartInfo, and passes it to ProcessHelper.RunCmd. After running, the creation methods
 * refresh the output FileInfo and throw FileNotFoundException if the archive is missing.
 * Extraction does not check for an archive; it only logs what is in the output directory. The
 * class keeps no instance state, only a static logger and the executable path.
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

internal sealed class SevenZipWrapper2 : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper2).PrepareLogger();

    /// <summary>
    /// The path is resolved against the application base directory, not the working directory, so
    /// 7z.exe must sit beside the application.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");

    public SevenZipWrapper2()
    {
    }

    public void CreateArchive(FileInfo outputArchive, IReadOnlyList<FileInfo> filesToAdd)
    {
        Log.Info($"Creating archive {outputArchive}: {filesToAdd.Select(file => $"{file.Name} ({file.Length} bytes)").JoinStrings("; ")}");
        // Deduplicates by full path. For example, three entries where two share a path give a set
        // of 2, which triggers the warning, and that path is passed to 7z only once.
        HashSet<string> hashSet = filesToAdd.Select(file => file.FullName).ToHashSet();
        if (hashSet.Count != filesToAdd.Count)
        {
            Log.Warn($"Some files are duplicated:\n\n{filesToAdd.Select(file => file.FullName).JoinStrings("\n")}");
        }
        ProcessStartInfo processStartInfo = CreateStartInfo();
        List<string> list =
        [
            "a",
            "-t7z",
            "\"" + outputArchive.FullName + "\""
        ];
        hashSet.Select(path => "\"" + path + "\"").ForEach(list.Add);
        processStartInfo.Arguments = list.JoinStrings(" ");
        ProcessHelper.RunCmd(processStartInfo);
        // FileInfo caches Exists and Length from before the process ran, so it must be refreshed
        // before the check.
        outputArchive.Refresh();
        if (outputArchive.Exists)
        {
            Log.Info($"7z output archive size: {outputArchive} ({outputArchive.Length:D} bytes)");
        }
        else
        {
            throw new FileNotFoundException($"Failed to create archive {outputArchive}, file was not found after 7z has finished");
        }
    }

    public void ExtractArchive(FileInfo inputArchive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(inputArchive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
        Log.Info($"Extracting archive {args}");
        if (!args.OutputDirectory.Exists)
        {
            Log.Info($"Creating output directory {args.OutputDirectory}");
            args.OutputDirectory.Create();
        }
        ProcessStartInfo processStartInfo = CreateStartInfo();
        List<string> list = new List<string>
        {
            "x",
            "\"" + args.Archive.FullName + "\"",
            "-o\"" + args.OutputDirectory.FullName + "\"",
            args.OverwriteAll ? "-y" : string.Empty
        };
        processStartInfo.Arguments = string.Join(" ", list);
        ProcessHelper.RunCmd(processStartInfo);
        // EnumerateFiles lists only the top level of the output directory, so files extracted into
        // subfolders are not logged.
        Log.Info("Extracted files:\n\t" + args.OutputDirectory.EnumerateFiles().Select(file => $"{file.Name} ({file.Length} bytes)").JoinStrings("\n\t"));
    }

    public void CreateFromDirectory(DirectoryInfo sourceDirectory, FileInfo outputArchive, CompressionLevel compressionLevel = CompressionLevel.NoCompression)
    {
        Log.Info("Creating 7z archive from directory: " + sourceDirectory.FullName + ". Destination: " + outputArchive.FullName);
        if (!sourceDirectory.Exists)
        {
            throw new DirectoryNotFoundException("Source directory was not found: " + sourceDirectory.FullName);
        }
        ProcessStartInfo processStartInfo = CreateStartInfo();
        string text;
        // Fastest maps to -mx3 and Optimal maps to -mx9. NoCompression and any other value map to
        // -mx0, which stores files without compressing them.
        switch (compressionLevel)
        {
        case CompressionLevel.Fastest:
            text = "-mx3";
            break;
        case CompressionLevel.Optimal:
            text = "-mx9";
            break;
        case CompressionLevel.NoCompression:
            text = "-mx0";
            break;
        default:
            text = "-mx0";
            break;
        }
        string value = text;
        List<string> list = new List<string>
        {
            "a",
            value,
            "\"" + outputArchive.FullName + "\"",
            "\"" + Path.Combine(sourceDirectory.FullName, "*") + "\"",
            "-mmt"
        };
        processStartInfo.Arguments = list.JoinStrings(" ");
        ProcessHelper.RunCmd(processStartInfo);
        outputArchive.Refresh();
        if (!outputArchive.Exists)
        {
            throw new FileNotFoundException("Failed to create archive. " + outputArchive.FullName);
        }
        Log.Info($"Verified archive {outputArchive.FullName} -size {outputArchive.Length} bytes)");
    }

    private static ProcessStartInfo CreateStartInfo()
    {
        // Runs with a hidden window and redirected stdout and stderr. What happens to the captured
        // streams is left to ProcessHelper.RunCmd.
        return new ProcessStartInfo(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
