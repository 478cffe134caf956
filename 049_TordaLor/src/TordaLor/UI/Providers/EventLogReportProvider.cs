/*
 * Builds crash-report attachments from the Windows Application and System event logs. Prepare
 * lazily yields one item per log. Each item's log entries are written newest first to a text file
 * in the report directory. The returned item attaches that file and embeds up to 65535 characters
 * of its text in the description.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Versioning;
using System.Text;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

[SupportedOSPlatform("windows")]
internal sealed class EventLogReportProvider : IExceptionReportItemProvider
{
    private static readonly IFluentLog Log = typeof(EventLogReportProvider).PrepareLogger();

    /// <summary>
    /// Used only to compute the cut-off time when a period is given.
    /// </summary>
    private readonly IClock clock;

    public EventLogReportProvider(IClock clock)
    {
        this.clock = clock;
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo directoryInfo)
    {
        // Each log is read and its file written only when the caller enumerates this far; no
        // period is passed, so whole logs are written.
        yield return PrepareEventLogReport("Application", directoryInfo);
        yield return PrepareEventLogReport("System", directoryInfo);
    }

    [SuppressMessage("Usage", "VSTHRD103:Call async methods when in an async method", Justification = "Looks like a false positive")]
    [SuppressMessage("ReSharper", "PossibleMultipleEnumeration", Justification = "This code is supposed to use multiple enumeration")]
    private ExceptionReportItem PrepareEventLogReport(string reportType, DirectoryInfo exceptionReportDirectory, TimeSpan? timePeriod = null)
    {
        var reportName = reportType;
        var fileToSave = Path.Combine(exceptionReportDirectory.FullName, $"{reportName}.Log.txt");
        // Example: Now at 12:00 with a one-hour period gives 11:00; without a period the limit is
        // null and every entry is kept.
        var timeLimit = timePeriod.HasValue ? clock.Now - timePeriod.Value : default(DateTime?);
        Log.Debug(() => $"Reading log {reportName}");

        var eventLog = new EventLog(reportName);
        // FileMode.Create overwrites an existing file of the same name, and FileShare.ReadWrite
        // lets others open it during writing.
        using (var reportStream = new StreamWriter(new FileStream(fileToSave, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
        {
            reportStream.WriteLine($@"***** Log from {eventLog.MachineName}");
            var builder = new StringBuilder();
            var startIndex = 0;
            // Walks from the last index down so the newest entries come first; the break ends the
            // walk at the first entry not newer than the limit.
            for (var index = eventLog.Entries.Count - 1; index >= 0; index--)
            {
                var item = eventLog.Entries[index];
                if (timeLimit.HasValue && item.TimeGenerated <= timeLimit.Value)
                {
                    break;
                }
                    
                builder.Append($"{item.TimeGenerated:yyyy-MM-dd HH:mm:ss}; Source: {item.Source}, Instance: {item.InstanceId}, Type: {item.EntryType},  {item.Message}");
                    
                // Binary data is appended as a hex dump only when the entry carries some.
                if (item.Data?.Length > 0)
                {
                    builder.Append($"\n Dump: {item.Data.DumpToHex(32)}");
                }   
                    
                reportStream.WriteLine(builder.ToString());
                // One builder is reused for all entries, so it must be cleared after each line is
                // written.
                builder.Clear();
                startIndex++;
            }
        }

        Log.Debug(() => $"Log {reportName} saved to file {fileToSave}");
            
        // The file is read back after the writer is disposed, so its text is complete; 64 * 1024 -
        // 1 caps the embedded text at 65535 characters.
        var reportItem = new ExceptionReportItem
        {
            Attached = true,
            Attachment = new FileInfo(fileToSave),
            Description = $"Log {reportName} {(timePeriod.HasValue ? $"for last {timePeriod}" : "")}:\r\n-----\r\n{File.ReadAllText(fileToSave).TakeChars(64 * 1024 - 1)}"
        };
        return reportItem;
    }
}
