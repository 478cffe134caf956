/*
 * Copies the five most recently written top-level .log files from the traces folder into an
 * attachments folder and returns each copy as an exception report item. Because Prepare is an
 * iterator, no copying happens until the caller starts enumerating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace TordaLor.Profiler;

internal sealed class TraceReportProvider : DisposableReactiveObject, IExceptionReportItemProvider
{
    private static readonly IFluentLog Log = typeof(TraceReportProvider).PrepareLogger();

    public DirectoryInfo TracesFolder { get; }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo attachmentsFolder)
    {
        Log.Debug(@"Preparing console logs list");
        // A missing traces folder gives an empty array, so nothing is copied or returned.
        var files = TracesFolder.Exists ? TracesFolder.GetFiles("*.log", SearchOption.TopDirectoryOnly) : Array.Empty<FileInfo>();
        var lastFiles = files.OrderByDescending(x => x.LastWriteTime).Take(5).ToArray();
        Log.Debug($"{TracesFolder}, last files:\n{lastFiles.Select(x => new {x.Name, x.LastWriteTime}).DumpToTable()}");

        var result = new List<ExceptionReportItem>();
        for (var i = 0; i < lastFiles.Length; i++)
        {
            var item = lastFiles[i];
            // Strips the folder prefix and leading separators, so a traces folder "C:\t" and a
            // file "C:\t\a.log" give "a.log".
            var relativePath = item.FullName.Substring(TracesFolder.FullName.Length).TrimStart('\\', '/');
            var attachmentPath = Path.Combine(attachmentsFolder.FullName, relativePath);
            try
            {
                Log.Debug(() => $@"Copying file {item} -> {attachmentPath}");
                var directoryName = Path.GetDirectoryName(attachmentPath);
                if (directoryName == null)
                {
                    Log.Warn($"Path is root: {attachmentPath}");
                    continue;
                }
                Directory.CreateDirectory(directoryName);
                item.CopyTo(attachmentPath, true);

                // Only index 0, the newest file, is marked as attached; if its copy fails, no item
                // is marked.
                new ExceptionReportItem
                {
                    Description = $"Created: {item.CreationTime}\nModified: {item.LastWriteTime}",
                    Attachment = new FileInfo(attachmentPath),
                    Attached = i < 1,
                }.AddTo(result);
            }
            catch (Exception ex)
            {
                // A failed copy is logged and skipped, so the other files are still processed.
                Log.Warn($@"Failed to copy file {item} to {attachmentPath}", ex);
            }
        }

        // Items are yielded only after every copy has been tried.
        foreach (var item in result)
        {
            yield return item;
        }
    }
}
