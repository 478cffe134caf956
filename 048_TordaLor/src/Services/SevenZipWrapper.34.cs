/*
 * Drives the 7z.exe that sits beside the application to add files to a .7z archive and to extract
 * archives. Each operation builds a ProcessStartInfo with a hidden window and redirected output,
 * assembles a space-joined argument string of 7-Zip switches and quoted paths, and hands it to
 * ProcessHelper.RunCmd. Both calls log before and after the external run.
 */
using System.Diagnostics;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();

    /// <summary>
    /// Resolved against the application's base directory, so the search path is not used.
    /// </summary>
    private static readonly string CompressExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"7z.exe");

    public void AddToArchive([NotNull] FileInfo sourceArchive, IReadOnlyList<FileInfo> files)
    {
        Log.Info($"Adding files to arcive {sourceArchive}\n\t{files.Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n\t")}");
        // Deduplicates by full path; for inputs a, b, a the set holds 2 entries against a count of
        // 3, so the warning fires and each path is passed once.
        var uniqueSet = files.Select(x => x.FullName).ToHashSet();
        if (uniqueSet.Count != files.Count)
        {
            Log.Warn($"Duplicates found in input list: {files.Select(x => x.FullName).JoinStrings(", ")}");
        }

        var startInfo = CreateCoreProcessStartInfo();
        var args = new List<string>
        {
            @"a",
            @"-t7z",
            $@"""{sourceArchive.FullName}""",
        };
        // Quoting keeps paths that contain spaces as single arguments.
        uniqueSet.Select(x => $@"""{x}""").ForEach(args.Add);
        startInfo.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);

        // FileInfo caches Exists and Length, so without a refresh an archive created by the
        // process could read as missing.
        sourceArchive.Refresh();
        if (!sourceArchive.Exists)
        {
            throw new FileNotFoundException($"Extraction process completed, yet file {sourceArchive} doesn't exist");
        }
            
        Log.Info($"Successfully added files to archive {sourceArchive} [{sourceArchive.Length}]");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }
        
    public void ExtractArchive(SevenZipExtractArguments archive)
    {
        Log.Info($"Extracting archive {archive}");
        if (!archive.OutputDirectory.Exists)
        {
            Log.Info($@"De-compression target directory doesn't exist, creating one: {archive.OutputDirectory}");
            // The directory is created before 7-Zip runs.
            archive.OutputDirectory.Create();
        }

        var startInfo = CreateCoreProcessStartInfo();
        var args = new List<string>
        {
            @"x",
            $@"""{archive.Archive.FullName}""",
            $@"-o""{archive.OutputDirectory.FullName}""",
            archive.OverwriteAll ? @"-y" : string.Empty
        };
        startInfo.Arguments = args.JoinStrings(" ");
        ProcessHelper.RunCmd(startInfo);
        // EnumerateFiles lists only the top level, including files already present before
        // extraction.
        Log.Info("Uncompressed files\n\t" + archive.OutputDirectory.EnumerateFiles().Select(x => $"{x.Name} ({x.Length}b)").JoinStrings("\n\t"));
    }

    /// <summary>
    /// Output and error are redirected and no window is shown.
    /// </summary>
    private static ProcessStartInfo CreateCoreProcessStartInfo()
    {
        return new ProcessStartInfo(CompressExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
    }
}
