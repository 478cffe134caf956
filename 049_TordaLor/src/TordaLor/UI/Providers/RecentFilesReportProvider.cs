/*
 * Gathers the five most recently written .log files anywhere under the KineticallyBounded data
 * folder. It copies each into the report folder at the same relative path and yields an item for
 * each successful copy. Only the three newest are marked attached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

internal sealed class RecentFilesReportProvider : IExceptionReportItemProvider
{
    private static readonly IFluentLog Log = typeof(RecentFilesReportProvider).PrepareLogger();
    private readonly IAppArguments appArguments;

    public RecentFilesReportProvider(IAppArguments appArguments)
    {
        this.appArguments = appArguments;
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo outputDirectory)
    {
        Log.Debug("[KineticallyBoundedExceptionReportItemPull] Preparing additional files...");
        var path = Path.Combine(appArguments.AppDataDirectory, "KineticallyBounded");
        // GetFiles throws if the folder does not exist, and that is not caught here.
        var files = new DirectoryInfo(path).GetFiles("*.log", SearchOption.AllDirectories);
        FileInfo[] array = files.OrderByDescending((FileInfo file) => file.LastWriteTime).Take(5).ToArray();
        Log.Debug(path + " directory data (preview): \n" + array.Select((FileInfo file) => new
        {
            file.Name,
            file.LastWriteTime
        }).DumpToTable());
        List<ExceptionReportItem> from = new List<ExceptionReportItem>();
        for (var i = 0; i < array.Length; i++)
        {
            var sourceFile = array[i];
            // Strips the root and any leading separators to keep the subfolder layout, e.g. file
            // ...\KineticallyBounded\sub\a.log gives sub\a.log.
            var relPath = sourceFile.FullName.Substring(path.Length).TrimStart('\\', '/');
            var destPath = Path.Combine(outputDirectory.FullName, relPath);
            try
            {
                Log.Debug(() => $"[KineticallyBoundedExceptionReportItemPull] Preparing {destPath} for copy (source location:{sourceFile.FullName})...");
                var directoryName = Path.GetDirectoryName(destPath);
                // GetDirectoryName returns null only for a root path; such a file is skipped with
                // a warning.
                if (directoryName == null)
                {
                    Log.Warn("[KineticallyBoundedExceptionReportItemPull] Failed to prepare destination folder for file: " + destPath);
                    continue;
                }
                Directory.CreateDirectory(directoryName);
                sourceFile.CopyTo(destPath, overwrite: true);
                // Attached follows position in the newest-first list, so if one of the first three
                // fails, no later file takes its place.
                ExceptionReportItem obj = new ExceptionReportItem
                {
                    Description = $"Created: {sourceFile.CreationTime} Modified: {sourceFile.LastWriteTime}",
                    Attachment = new FileInfo(destPath),
                    Attached = (i < 3)
                };
                obj.AddTo(from);
            }
            catch (Exception innerEx)
            {
                // A failed copy is logged and skipped so the remaining files are still tried.
                Log.Warn($"Failed to copy file {sourceFile} to {destPath}", innerEx);
            }
        }
        // All copying finishes before the first item is yielded, so the whole batch runs on the
        // first MoveNext.
        foreach (ExceptionReportItem item in from)
        {
            yield return item;
        }
    }
}
