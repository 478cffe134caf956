/*
 * Copies each .txt file from the Logs folder under the app data directory into the output
 * directory, newest first, and yields one attached report item per file copied without error. All
 * copying finishes before the first item is yielded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

internal sealed class LogFilesReportProvider : IExceptionReportItemProvider
{
    private readonly IAppArguments appArguments;
    private static readonly IFluentLog Log = typeof(LogFilesReportProvider).PrepareLogger();

    public LogFilesReportProvider(IAppArguments appArguments)
    {
        this.appArguments = appArguments;
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo outputDirectory)
    {
        Log.Debug("Copying feedback log file");
        // Only top-level files are taken, sorted by last write time descending so items come out
        // newest first.
        var files = new DirectoryInfo(Path.Combine(appArguments.AppDataDirectory, "Logs")).GetFiles("*.txt", SearchOption.TopDirectoryOnly)
            .OrderByDescending(x => x.LastWriteTime)
            .ToArray();
        var items = new List<ExceptionReportItem>();
        foreach (var logFile in files)
        {
            var destinationFileName = Path.Combine(outputDirectory.FullName, logFile.Name);
            try
            {
                Log.Debug(() => $"Copying {logFile} -> {destinationFileName}");
                // Passing true replaces any file of the same name already in the output directory.
                logFile.CopyTo(destinationFileName, true);
                new ExceptionReportItem
                {
                    Description = "Log file",
                    Attachment = new FileInfo(destinationFileName),
                    Attached = true
                }.AddTo(items);
            }
            catch (Exception ex)
            {
                // A failed copy is logged and skipped; the remaining files are still tried.
                Log.Warn($"Failed to copy {logFile} -> {destinationFileName}", ex);
            }
        }

        // Items are collected first because C# forbids yield return inside a try block that has a
        // catch clause.
        foreach (var item in items)
        {
            yield return item;
        }
    }
}
