/*
 * Locates the development log file once, at construction. When a report is prepared, it copies
 * that file into the report's Logs subfolder and yields it as one attached item. If the log is
 * missing, it only logs a warning and yields nothing.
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
    private static readonly IFluentLog Log = typeof(LogFileReportProvider).PrepareLogger();
    private readonly IAppArguments appArguments;
    private readonly FileInfo logFile;

    public FileInfo LogFilePath => logFile;

    public LogFileReportProvider(IAppArguments appArguments)
    {
        this.appArguments = appArguments;
        // Debug mode inserts ".logreader", so the name is KineticallyBounded.dev.log normally and
        // KineticallyBounded.logreader.dev.log in debug mode.
        logFile = new FileInfo(Path.Combine(this.appArguments.AppDataDirectory, "Logs", "KineticallyBounded" + ((!this.appArguments.IsDebugMode) ? string.Empty : ".logreader") + ".dev.log"));
        Log.Info(() => "[KineticallyBoundedExceptionReportItemPull] Provider is set");
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo outputDirectory)
    {
        Log.Debug("[LogFileExceptionReportItemPull] Preparing...");
        if (!logFile.Exists)
        {
            Log.Warn("[LogFileExceptionReportItemPull] KineticallyBounded log file does not exist: " + logFile.FullName);
        }
        else
        {
            // Refresh reloads the cached file state so the Length logged after the copy is the
            // current size.
            logFile.Refresh();
            string destFilePath = Path.Combine(outputDirectory.FullName, "Logs", logFile.Name);
            Log.Debug("[LogFileExceptionReportItemPull] Destination path: " + destFilePath);
            // Overwrite lets a repeated preparation into the same folder replace an earlier copy;
            // exceptions are not caught and reach the enumerating caller.
            logFile.CopyTo(destFilePath, overwrite: true);
            Log.Debug($"[LogFileExceptionReportItemPull] Copied file {logFile.FullName} (size={logFile.Length}) => {destFilePath}");
            yield return new ExceptionReportItem
            {
                Attached = true,
                Attachment = new FileInfo(destFilePath),
                Description = "KineticallyBounded log file"
            };
        }
    }
}
