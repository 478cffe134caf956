/*
 * Registers a traces folder under the app data directory with a folder cleaner. When a report is
 * prepared, it copies up to five of the newest .dtp snapshots from that folder into the
 * destination folder and returns one report item per copied file. Prepare is an iterator, so it
 * does no logging, copying or item building until the result is first enumerated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.Services;
using TordaLor.UI;

namespace TordaLor.Profiler;

internal sealed class TraceFilesReportProvider : DisposableReactiveObject, IExceptionReportItemProvider
{
    private static readonly string TracesFolderName = "dotTrace";
    private static readonly IFluentLog Log = typeof(TraceFilesReportProvider).PrepareLogger();

    private readonly DirectoryInfo tracesFolderPath;

    public TraceFilesReportProvider(
        IFolderCleanerService folderCleanerService,
        IAppArguments appArguments)
    {
        tracesFolderPath = new DirectoryInfo(Path.Combine(appArguments.AppDataDirectory, TracesFolderName));
        Log.Debug($"Using traces folder: {TracesFolder}");
        // The registration is added to Anchors, so its lifetime follows this object's anchor
        // collection.
        folderCleanerService.AddDirectory(TracesFolder).AddTo(Anchors);
        folderCleanerService.CleanupTimeout = TimeSpan.FromHours(12);
        folderCleanerService.FileTimeToLive = TimeSpan.FromDays(2);
    }
    
    public DirectoryInfo TracesFolder => tracesFolderPath;

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo destinationFolder)
    {
        Log.Debug("Preparing memory dumps");
        
        // A missing folder gives an empty array, so Prepare returns no items instead of throwing.
        var snapshots = TracesFolder.Exists
            ? TracesFolder.GetFiles("*.dtp", SearchOption.TopDirectoryOnly)
            : Array.Empty<FileInfo>();
        
        // Sorted newest first; with eight snapshots, only the five most recently written are
        // copied.
        var recentSnapshots = snapshots.OrderByDescending(x => x.LastWriteTime).Take(5).ToArray();
        Log.Debug($"{TracesFolder} recently collected snapshots:\n{recentSnapshots.Select(x => new { x.Name, x.LastWriteTime}).DumpToTable("")}");
        var items = new List<ExceptionReportItem>();
        for (int idx = 0; idx < recentSnapshots.Length; idx++)
        {
            var item = recentSnapshots[idx];
            // Strips the folder prefix and leading separators, so "…/dotTrace/a.dtp" becomes
            // "a.dtp" and keeps its name under destinationFolder.
            var relativePath = item.FullName.Substring(TracesFolder.FullName.Length).TrimStart('\\', '/');
            var destinationPath = Path.Combine(destinationFolder.FullName, relativePath);
            try
            {
                Log.Debug(() => $"Copying {item.FullName} to {destinationPath}");
                var destinationFile = Path.GetDirectoryName(destinationPath);
                if (destinationFile == null)
                {
                    Log.Warn($"Failed to find destination directory, path: {destinationPath}");
                    continue;
                }
                Directory.CreateDirectory(destinationFile);
                // Overwriting lets a repeated report into the same folder replace earlier copies.
                item.CopyTo(destinationPath, overwrite: true);
            
                var el = new ExceptionReportItem();
                el.Description = $"App was created on {item.CreationTime} and was dumped on {item.LastWriteTime}";
#pragma warning disable CA2000
                el.Attachment = new FileInfo(destinationPath);
#pragma warning restore CA2000
                // Only index 0, the newest snapshot, is marked as attached.
                el.Attached = idx < 1;
                el.AddTo(items);
            }
            catch (Exception ex)
            {
                // A failed copy skips only that file. If the newest copy fails, no returned item
                // is marked attached.
                Log.Warn($"Failed to copy memory dump {item} to {destinationPath}", ex);
            }
        }

        foreach (var item in items)
        {
            yield return item;
        }   
    }
}
