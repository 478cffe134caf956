/*
 * Copies each top-level *.log file from the Logs folder under the application data directory into
 * the report destination, newest file first. It yields one attached report item for every file
 * that copied.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.UI.Providers;

internal sealed class LogFilesExceptionReportProvider : IExceptionReportItemProvider
{
    private static readonly IFluentLog Log = typeof(LogFilesExceptionReportProvider).PrepareLogger();
    private readonly IAppArguments appArguments;

    public LogFilesExceptionReportProvider(IAppArguments appArguments)
    {
        this.appArguments = appArguments;
    }

    public System.Collections.Generic.IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo destination)
    {
        Log.Debug("Preparing list of attachments");
        var logFolder = new DirectoryInfo(Path.Combine(appArguments.AppDataDirectory, "Logs"));
        // A missing Logs folder makes GetFiles throw on the first enumeration step.
        var logFiles = logFolder.GetFiles("*.log", SearchOption.TopDirectoryOnly).OrderByDescending(x => x.LastWriteTime).ToArray();

        // Items are collected before any is yielded because C# forbids yield return inside a try
        // block that has a catch clause.
        var attachments = new System.Collections.Generic.List<ExceptionReportItem>();
        foreach (var logFile in logFiles)
        {
            var attachmentPath = Path.Combine(destination.FullName, logFile.Name);
            try
            {
                Log.Debug(() => $"Copying file {logFile} as {attachmentPath}");
                // A same-named file already in destination is overwritten. A failed copy is logged
                // and skipped while the remaining files still proceed.
                logFile.CopyTo(attachmentPath, true);

                new ExceptionReportItem { Description = "Application log", Attachment = new FileInfo(attachmentPath), Attached = true }.AddTo(attachments);
            }
            catch (Exception ex)
            {
                Log.Warn($"Failed  file {logFile} as {attachmentPath}", ex);
            }
        }

        foreach (var attachment in attachments)
        {
            yield return attachment;
        }
    }
}
