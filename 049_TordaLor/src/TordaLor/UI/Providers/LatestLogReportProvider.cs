/*
 * Copies each file that matches the log pattern in the log folder under the application data
 * directory into the report directory, newest first. Each copy is yielded as an attached report
 * item. A file that fails to copy is logged as a warning and skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

internal sealed partial class LatestLogReportProvider : IExceptionReportItemProvider
{
    private static readonly IFluentLog Log = typeof(LatestLogReportProvider).PrepareLogger();
    private readonly IAppArguments appArguments;

    public LatestLogReportProvider(IAppArguments appArguments)
    {
        this.appArguments = appArguments;
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory)
    {
        Log.Debug($"Collecting logs in {targetDirectory.FullName}");

        // Only the top level of the folder is searched, and sorting by last write time puts the
        // most recent log first.
        var logFiles = new DirectoryInfo(Path.Combine(appArguments.AppDataDirectory, LogFolderName)).GetFiles(LogFilePattern, SearchOption.TopDirectoryOnly)
            .OrderByDescending(x => x.LastWriteTime).ToArray();
        var itemsToUpload = new List<ExceptionReportItem>();

        foreach (var logFile in logFiles)
        {
            var targetFilePath = Path.Combine(targetDirectory.FullName, logFile.Name);
            try
            {
                Log.Debug(() => $"Moving {logFile} -> {targetFilePath}");
                // Overwrite is allowed, so a file of the same name already in the target directory
                // does not fail the copy.
                logFile.CopyTo(targetFilePath, true);
                new ExceptionReportItem
                {
                    Description = LogFileDescription,
                    Attachment = new FileInfo(targetFilePath),
                    Attached = true
                }.AddTo(itemsToUpload);
            }
            catch (Exception ex)
            {
                Log.Warn($"Failed to write {logFile} -> {targetFilePath}", ex);
            }
        }

        // Because this is an iterator, all copying runs on the first enumeration step, before any
        // item is returned.
        foreach (var item in itemsToUpload)
        {
            yield return item;
        }
    }
}
