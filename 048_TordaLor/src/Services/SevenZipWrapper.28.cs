/*
 * Creates and extracts archives by running an external executable from the application's base
 * directory as a hidden child process. Both operations build a list of argument strings, join it
 * into one command line, and pass a start info from PrepareStartInfo to ProcessHelper.RunCmd,
 * logging before and after. After creating an archive, the code checks that the output file
 * exists. Extraction first creates the target directory if needed, then logs the files found
 * there.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System;

namespace TordaLor.Services;

internal sealed class SevenZipWrapper : ISevenZipWrapper
{
    public SevenZipWrapper()
    {
    }

    public void AddToArchive(FileInfo outputFile, IReadOnlyList<FileInfo> filesToAdd)
    {
            Log.Info($"{global::agiarfimlb.risivahfws(28170)}{outputFile}{global::agiarfimlb.risivahfws(27133)}{filesToAdd.Select((FileInfo file) => $"{file.Name}{global::agiarfimlb.risivahfws(25408)}{file.Length}{global::agiarfimlb.risivahfws(25413)}").JoinStrings(global::agiarfimlb.risivahfws(30522))}");
            // Putting the full paths into a set removes duplicates, so a file listed twice is
            // passed to the process only once. The count check below only warns and does not stop
            // the run.
            HashSet<string> filePaths = filesToAdd.Select((FileInfo file) => $"{file.FullName}").ToHashSet();
            // For example, three entries where two share a full path give a set of two, so the
            // warning is logged.
            if (filePaths.Count != filesToAdd.Count)
            {
                Log.Warn($"{global::agiarfimlb.risivahfws(30406)}{filesToAdd.Select((FileInfo file) => $"{file.FullName}")}");
            }
            var startInfo = PrepareStartInfo();
            var list = new List<string>
            {
                global::agiarfimlb.risivahfws(30353),
                global::agiarfimlb.risivahfws(30359),
                global::agiarfimlb.risivahfws(29063) + outputFile.FullName + global::agiarfimlb.risivahfws(29063)
            };
            // Each path is wrapped on both sides by the same fixed string, as the output path is
            // above.
            filePaths.Select((string path) => global::agiarfimlb.risivahfws(25307) + path + global::agiarfimlb.risivahfws(25307)).ForEach(list.Add);
            startInfo.Arguments = list.JoinStrings(global::agiarfimlb.risivahfws(29475));
            ProcessHelper.RunCmd(startInfo);
            // FileInfo caches Exists and Length from before the process ran, so without this
            // refresh a newly written archive could still look missing.
            outputFile.Refresh();
            // An archive that is still absent after the run is reported as a
            // FileNotFoundException, not as a log entry.
            if (!outputFile.Exists)
            {
                string message = global::agiarfimlb.risivahfws(29423) + $"{outputFile}" + global::agiarfimlb.risivahfws(29462);
                throw new FileNotFoundException(message);
            }
            Log.Info($"{global::agiarfimlb.risivahfws(29371)}{outputFile}{global::agiarfimlb.risivahfws(32229)}{outputFile.Length}{global::agiarfimlb.risivahfws(32236)}");
    }

    public void ExtractArchive(FileInfo archive, DirectoryInfo outputDirectory)
    {
        // Delegates with a SevenZipExtractArguments built from only these two values.
        ExtractArchive(new SevenZipExtractArguments(archive, outputDirectory));
    }

    public void ExtractArchive(SevenZipExtractArguments args)
    {
            Log.Info($"{global::agiarfimlb.risivahfws(31212)}{args}");
            // The directory is created before the process starts, so the extraction has an
            // existing target.
            if (!args.OutputDirectory.Exists)
            {
                Log.Info($"{global::agiarfimlb.risivahfws(31163)}{args.OutputDirectory}");
                args.OutputDirectory.Create();
            }
            var startInfo = PrepareStartInfo();
            var list = new List<string>
            {
                global::agiarfimlb.risivahfws(31079),
                global::agiarfimlb.risivahfws(31022) + args.Archive.FullName + global::agiarfimlb.risivahfws(31022),
                global::agiarfimlb.risivahfws(31020) + args.OutputDirectory.FullName + global::agiarfimlb.risivahfws(31022),
                args.OverwriteAll ? global::agiarfimlb.risivahfws(30979) : string.Empty
            };
            startInfo.Arguments = list.JoinStrings(global::agiarfimlb.risivahfws(30720));
            ProcessHelper.RunCmd(startInfo);
            // EnumerateFiles lists only the top-level files of the output directory, including any
            // that were there before the extraction.
            Log.Info(global::agiarfimlb.risivahfws(31697) + args.OutputDirectory.EnumerateFiles().Select((FileInfo file) => $"{file.Name}{global::agiarfimlb.risivahfws(28120)}{file.Length}{global::agiarfimlb.risivahfws(28109)}").JoinStrings(global::agiarfimlb.risivahfws(31648)));
    }
    private static readonly IFluentLog Log = typeof(SevenZipWrapper).PrepareLogger();
    /// <summary>
    /// Resolved once, relative to the application's base directory rather than the current working
    /// directory.
    /// </summary>
    private static readonly string SevenZipExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, global::agiarfimlb.risivahfws(31637));
    
    /// <summary>
    /// Output and error are redirected and no window is created. Reading those streams is left to
    /// ProcessHelper.RunCmd.
    /// </summary>
    private static ProcessStartInfo PrepareStartInfo()
    {
        return new ProcessStartInfo(SevenZipExecutablePath)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
    }
}
