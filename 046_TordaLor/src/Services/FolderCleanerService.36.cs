/*
 * Periodically deletes files older than a set age from a set of registered directories. Callers
 * register directories through AddDirectory and keep the returned disposable to unregister them;
 * one SourceList feeds both the bound TargetDirectories view and the timer pipeline. Whenever
 * FileTimeToLive, CleanupTimeout or the folder count changes, the pipeline drops the running timer
 * and starts a new one, but only when both spans are positive and at least one folder is
 * registered. Each timer tick runs CleanupFolders on a snapshot of the folders, and IsObsolete
 * decides per file using the clock.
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

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    private readonly SourceList<DirectoryInfo> folders = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Both subscriptions are added to Anchors, which ties their lifetime to it.
        folders
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        // Switch discards the previous timer whenever a new inner observable is selected, so
        // changing a setting or adding or removing a folder restarts the countdown.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(folders.Connect().CountChanged().ToUnit())
            .Select(_ => {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[FolderCleanerService] Update Cleanup Timeout Timer(cleanupTimeout={CleanupTimeout}, ttl={FileTimeToLive}, folders.count={this.folders.Count})");
                    }
                    // A null or non-positive span, or an empty folder list, maps to Never, which
                    // leaves cleanup idle until the next change.
                    if (!CleanupTimeout.HasValue
                        || CleanupTimeout.Value <= TimeSpan.Zero
                        || !FileTimeToLive.HasValue
                        || FileTimeToLive.Value <= TimeSpan.Zero
                        || folders.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }

                    // When this timer fires, the subscriber passes a ToArray snapshot of the
                    // folders, so directories added or removed during a scan do not change that
                    // scan's list.
                    return Observables.BlockingTimer(dueTime: CleanupTimeout.Value, debugName: "CleanupTimeoutTimer");
                })
            .Switch()
            .Subscribe(() => CleanupFolders(clock, FileTimeToLive ?? TimeSpan.MaxValue, folders.Items.ToArray()))
            .AddTo(Anchors);
    }

    private static void CleanupFolders(IClock clock, TimeSpan removeOlderThan, DirectoryInfo[] directories)
    {
        using var performanceTimer = new BenchmarkTimer($"Scanning for obsolete files (ttl={removeOlderThan})", Log);
        try
        {
            // A null FileTimeToLive becomes MaxValue before the call, so only a zero or negative
            // value reaches this early exit.
            if (removeOlderThan <= TimeSpan.Zero)
            {
                performanceTimer.Step($"Cleanup task was cancelled ({removeOlderThan})");
                return;
            }
            
            performanceTimer.Step($"Removing obsolete files, ttl = {removeOlderThan.TotalDays:0.00}d, directories:\n{directories.DumpToString()}");
            foreach (var directory in directories)
            {
                performanceTimer.Step($"SCANNING SEARCH DIRECTORY {directory}");
                try
                {
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        performanceTimer.Step($"SKIPPING SCANNING DIRECTORY {directory} (DOES NOT EXIST)");
                        continue;
                    }

                    // Files are enumerated through all subfolders and collected before filtering,
                    // so the summary's total covers every file found.
                    var allFiles = directory
                        .EnumerateFiles("*", SearchOption.AllDirectories)
                        .ToArray();

                    var filesToClear = allFiles
                        .Where(x => IsObsolete(x, clock, removeOlderThan))
                        .ToArray();

                    long sizeRemoved = 0;
                    for (var index = 0; index < filesToClear.Length; index++)
                    {
                        var file = filesToClear[index];
                        // Each delete has its own catch, so a locked or vanished file is logged
                        // and the loop moves on to the next file.
                        try
                        {
                            var fileSize = file.Length;
                            sizeRemoved += fileSize;
                            file.Delete();
                            performanceTimer.Step($"SCANNING DIR {directory}: obsolete file {file.Name} removed (size: {fileSize})");
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to remove {file.Name}", ex);
                            performanceTimer.Step($"SCANNING DIR {directory}: Failed to remove {file.Name}: {ex.Message}");
                        }
                    }

                    performanceTimer.Step($"SCANNING DIR {directory} FINISHED, {sizeRemoved} bytes removed from {filesToClear.Length} files of {allFiles.Length} total");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to cleanup directory {directory}", ex);
                    performanceTimer.Step($"SCANNING DIR {directory}: failed, err:{ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Scanning folder failed", ex);
            performanceTimer.Step($"ERROR - {ex.Message}");
        }
        finally
        {
            performanceTimer.Step($"END OF FILE SEARCH");
        }
    }

    private static bool IsObsolete(FileInfo file, IClock clock, TimeSpan removeOlderThan)
    {
        // Missing and read-only files are never treated as obsolete.
        if (!file.Exists || file.IsReadOnly || removeOlderThan <= TimeSpan.Zero)
        {
            return false;
        }

        // The comparison is strict: with a 7-day TTL, a file last written 8 days ago is obsolete,
        // and one written exactly 7 days ago is kept.
        return clock.UtcNow - file.LastWriteTimeUtc > removeOlderThan;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set => RaiseAndSetIfChanged(ref fileTimeToLive, value);
    }

    public TimeSpan? CleanupTimeout
    {
        get => cleanupTimeout;
        set => RaiseAndSetIfChanged(ref cleanupTimeout, value);
    }
    
    /// <summary>
    /// The returned disposable removes the directory again, and both the add and the removal change
    /// the count, which restarts the cleanup timer.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory: {directory} to cleanup, active folders: {folders.Items.DumpToString()}");
        }
        folders.Add(directory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory {directory} from cleanup set, active folders: {folders.Items.DumpToString()}");
            }
            folders.Remove(directory);
        });
    }
}
