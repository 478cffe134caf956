/*
 * Deletes files whose last write is older than a time-to-live from a set of registered directories
 * and all their subdirectories, on a repeating timer. Registered directories live in a source list
 * that is also bound to a read-only collection for callers. The constructor merges changes to
 * FileTimeToLive, CleanupTimeout and the directory count into one stream, and each change selects
 * a new timer or none. Each tick takes a snapshot of the directory list and runs the static
 * cleanup pass with the current TTL. AddDirectory returns a handle whose disposal unregisters the
 * directory.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
{
    private readonly ISourceList<DirectoryInfo> directories = new SourceList<DirectoryInfo>();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;
    
    public FolderCleaner(IClock clock)
    {
        directories
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);
            
        // Any change re-evaluates the schedule; Switch drops the previous timer, so only the
        // latest settings drive cleanup.
        this
            .WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(directories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug($"Observing changes in FolderCleanerService settings: Timeout: {CleanupTimeout}, TTL: {FileTimeToLive}, Dirs Added: {directories.Count}");    
                }
                var cleanupTimeout = CleanupTimeout;
                // A missing, zero or negative timeout, or an empty directory list, selects Never,
                // so no cleanup runs until a setting changes.
                if (cleanupTimeout == null || cleanupTimeout <= TimeSpan.Zero || directories.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(cleanupTimeout.Value, "Purging expired files from FolderCleanerService");
            })
            .Switch()
            .Subscribe(_ =>
            {
                // An unset TTL becomes TimeSpan.MaxValue, which no file age can exceed, so nothing
                // is deleted. ToArray copies the list, so adding or removing directories during a
                // pass does not affect it.
                CleanUpFolders(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    private static readonly IFluentLog log = typeof(FolderCleaner).PrepareLogger();

    private static void CleanUpFolders(IClock clock, TimeSpan timeToLive, DirectoryInfo[] targetDirectories)
    {
        using var performanceMarker = new BenchmarkTimer($"FolderCleanerService::CleanUpFolders(ttl:{timeToLive})", log);
        try
        {
            // This guards direct calls, since IsModifiedBeforeTimespan also rejects non-positive
            // spans.
            if (timeToLive <= TimeSpan.Zero)
            {
                performanceMarker.Step($"Invalid TimeSpan: {timeToLive}");
                return;
            }

            performanceMarker.Step(
                $"Purging files modified before {timeToLive.TotalDays:F2} days in {targetDirectories.DumpToString()}");

            for (var directoryIdx = 0; directoryIdx < targetDirectories.Length; directoryIdx++)
            {
                var directory = targetDirectories[directoryIdx];
                performanceMarker.Step($"Processing {directory}");
                // Errors are caught per directory, so one missing or unreadable folder does not
                // stop the rest.
                try
                {
                    // Refresh makes Exists reflect the disk now rather than a cached state.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        performanceMarker.Step($"Could not find target directory for pre-allocated folder: {directory}");
                        continue;
                    }

                    // The whole listing is read first, so the summary can report deleted
                    // candidates against all files.
                    var fileInfos = directory.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var filesToDelete = fileInfos
                        .Where(x => IsModifiedBeforeTimespan(x, clock, timeToLive))
                        .ToArray();
                    var deletedFilesSize = 0L;
                    for (var fileIdx = 0; fileIdx < filesToDelete.Length; fileIdx++)
                    {
                        var fileInfo = filesToDelete[fileIdx];
                        try
                        {
                            // The length is read before deletion and added only after Delete
                            // succeeds, so failed deletions are not counted in the byte total.
                            var fileLength = fileInfo.Length;
                            performanceMarker.Step($"[{directory}] Deleting {fileInfo.Name} ({fileLength} bytes)");
                            fileInfo.Delete();
                            deletedFilesSize += fileLength;
                        }
                        catch (Exception e)
                        {
                            log.Warn($"Failed to delete {fileInfo.Name}", e);
                            performanceMarker.Step($"[{directory}] Failed to delete {fileInfo.Name} with reason: {e.Message}");
                        }
                    }
                    // The middle count is candidates, including any whose deletion failed.
                    performanceMarker.Step($"[{directory}] Total bytes cleaned up: {deletedFilesSize} ({filesToDelete.Length} of {fileInfos.Length} files)");
                }
                catch (Exception e)
                {
                    log.Warn($"Error during folder cleanup: {directory}", e);
                    performanceMarker.Step($"[{directory}] Failed with reason: {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            log.Warn("Failed to run FolderCleanerService", e);
            performanceMarker.Step("Error: " + e.Message);
        }
        finally
        {
            // The finally block logs completion even after an early return or an error.
            performanceMarker.Step("Finished");
        }
    }

    /// <summary>
    /// A file qualifies only if it exists, is not read-only and is older than the span. For
    /// example, with a 7-day span, a file last written 10 days ago gives 10 &gt; 7 and is deleted,
    /// while one written 7 days ago exactly is kept.
    /// </summary>
    private static bool IsModifiedBeforeTimespan(FileInfo fileInfo, IClock clock, TimeSpan time)
    {
        if (!fileInfo.Exists)
        {
            return false;
        }

        if (fileInfo.IsReadOnly)
        {
            return false;
        }

        if (time <= TimeSpan.Zero)
        {
            return false;
        }
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > time;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;
    
    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal values avoids a change notification, which would otherwise restart
            // the cleanup timer.
            if (Nullable.Equals(FileTimeToLive, value))
            {
                return;
            }

            fileTimeToLive = value;
            RaisePropertyChanged();
        }
    }

    public TimeSpan? CleanupTimeout
    {
        get => cleanupTimeout;
        set
        {
            if (Nullable.Equals(CleanupTimeout, value))
                return;
            cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Adding changes the count, which reschedules the timer. Disposing the returned handle removes
    /// this same instance.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (log.IsDebugEnabled)
        {
            log.Debug($"Attempting to add new directory to FolderCleanerService: {directoryInfo} currentList: {directories.Items.DumpToString()}");
        }
        
        directories.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (log.IsDebugEnabled)
            {
                log.Debug($"Attempting to remove directory from FolderCleanerService: {directoryInfo} currentList: {directories.Items.DumpToString()}");
            }
            directories.Remove(directoryInfo);
        });
    }
}
