/*
 * Resolves the application log path once at construction and, when enumerated, copies that log
 * into a logs subfolder of the report directory. It then yields one attached report item for the
 * copy, or nothing when the log does not exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

internal sealed class LogFileReportProvider : DisposableReactiveObject, IExceptionReportItemProvider
{
    private static readonly IFluentLog log = typeof(LogFileReportProvider).PrepareLogger();

    private readonly IAppArguments appArguments;

    public LogFileReportProvider(IAppArguments appArguments)
    {
        this.appArguments = appArguments;
        // The name depends on debug mode: with AppDataDirectory D the path is D\logs\app.debug.log
        // in debug mode and D\logs\app.log otherwise, because concatenating null adds nothing.
        LogFilePath = new FileInfo(Path.Combine(appArguments.AppDataDirectory, "logs", "app" + (appArguments.IsDebugMode ? ".debug" : null) + ".log"));
        log.Info(() => @"""app.log"" absolute file path resolved");
    }

    public FileInfo LogFilePath { get; }

    /// <summary>
    /// Runs lazily as an iterator, so no lookup or copy happens until the caller enumerates the
    /// result.
    /// </summary>
    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo reportDirectory)
    {
        log.Debug("Searching for application log...");
        // FileInfo caches Exists and Length after its first query, so refreshing picks up a log
        // created, grown or deleted since construction.
        LogFilePath.Refresh();
        if (!LogFilePath.Exists)
        {
            log.Warn($"Application log was not found at {LogFilePath.FullName}");
            yield break;
        }

        var logFileTargetPath = Path.Combine(reportDirectory.FullName, "logs", LogFilePath.Name);
        log
            .Debug($"Log file at {LogFilePath.FullName} >> {LogFilePath.Length} >> {logFileTargetPath}");

        // Overwrite lets a repeated Prepare into the same report directory replace the earlier
        // copy instead of throwing.
        LogFilePath.CopyTo(logFileTargetPath, overwrite: true);
        log.Debug($"Saved log file into report folder, file path: {logFileTargetPath}");

        yield return new ExceptionReportItem
        {
            Attached = true,
            Attachment = new FileInfo(logFileTargetPath),
            Description = "app.log"
        };
    }
}
