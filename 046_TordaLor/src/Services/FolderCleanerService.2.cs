/*
 * Periodically deletes files older than a set age from a list of registered directories. The
 * directories sit in a reactive source list. Any change to the age limit, the cleanup interval or
 * the directory count rebuilds the timer through Switch, so only the latest settings drive
 * cleanup. Each tick takes a snapshot of the directories and runs a synchronous sweep over every
 * file below them, logging each step. Callers register a directory and dispose the returned handle
 * to unregister it.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    private readonly SourceList<DirectoryInfo> targetDirectoriesRoot;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        targetDirectoriesRoot = new SourceList<DirectoryInfo>();
        // Binding keeps TargetDirectories in step with adds and removes on the source list. The
        // subscription is held in Anchors and ends when the service is disposed.
        targetDirectoriesRoot
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);
        
        // WhenAnyValue emits the current values on subscription, so the timer decision is made
        // once at construction and again on each property or count change.
        this
            .WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(
                targetDirectoriesRoot
                    .Connect()
                    .CountChanged()
                    .ToUnit()
            )
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Timer parameters changed, timeout: {CleanupTimeout}, ttl: {FileTimeToLive}, directories count: {targetDirectoriesRoot.Count}");
                }
                // The timer is armed only when both spans are positive and at least one directory
                // is registered. Otherwise Never replaces it, and Switch drops the previous timer.
                // For example, setting CleanupTimeout to null or removing the last directory stops
                // all further sweeps.
                if (CleanupTimeout is {} timeout && timeout > TimeSpan.Zero && FileTimeToLive is {} ttl && ttl > TimeSpan.Zero && targetDirectoriesRoot.Count > 0)
                {
                    return Observables.BlockingTimer(timeout, nameof(FolderCleanerService));
                }
                return Observable.Never<long>();
            })
            .Switch()
            .Subscribe(() =>
            {
                // ToArray snapshots the directories, so registrations changing during a sweep
                // don't affect the iteration. A null TTL falls back to MaxValue, under which no
                // file counts as outdated.
                CleanupTask(
                    clock,
                    FileTimeToLive ?? TimeSpan.MaxValue,
                    targetDirectoriesRoot.Items.ToArray()
                );
            })
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories { get => targetDirectories; }

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Assigning an equal value raises no notification, so the timer is not rebuilt
            // needlessly.
            if (Equals(FileTimeToLive, value))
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
            if (Equals(CleanupTimeout, value))
            {
                return;
            }
            cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Disposing the handle removes this same DirectoryInfo. The resulting count change
    /// re-evaluates the timer.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Registering new directory {directory}, total set: {targetDirectoriesRoot.Items.DumpToString()}");
        }
        targetDirectoriesRoot.Add(directory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Unregistering new directory {directory}, total set: {targetDirectoriesRoot.Items.DumpToString()}");
            }
            targetDirectoriesRoot.Remove(directory);
        });
    }

    private static void CleanupTask(IClock clock, TimeSpan ttl, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Cleanup for file older {ttl}", Log);
        try
        {
            // A non-positive TTL returns before any directory is touched. IsFileOutdated repeats
            // this guard for its own callers.
            if (ttl <= TimeSpan.Zero)
            {
                timer.Step($"Skipping cleanup - file TTL is {ttl}, files will be always deleted");
                return;
            }
            timer.Step($"Candidate folders({ttl.TotalDays:0.00} days):\n\t{directories.DumpToString()}");
            foreach (var directory in directories)
            {
                timer.Step($"Cleaning {directory}..");
                try
                {
                    // Refresh is needed because Exists otherwise reflects the state cached when
                    // the DirectoryInfo was first queried.
                    directory.Refresh();
                    if (directory.Exists is false)
                    {
                        timer.Step($"Directory {directory} is not found (maybe already wiped archive root?)");
                        continue;
                    }
                    // Enumeration is materialized so the total file count is available for the
                    // summary step.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    
                    var filesToClean = allFiles
                        .Where(candidate => IsFileOutdated(candidate, clock, ttl))
                        .ToArray();
                    long bytesCleaned = 0;
                    for (var index = 0; index < filesToClean.Length; index++)
                    {
                        var file = filesToClean[index];
                        // A per-file catch lets one locked or vanished file fail without stopping
                        // the rest. bytesCleaned counts only files that were actually deleted.
                        try
                        {
                            var length = file.Length;
                            timer.Step($"Cleaning {directory}/{file.Name}, deleting {length} bytes");
                            file.Delete();
                            bytesCleaned += length;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to clean file {file.Name}", ex);
                            timer.Step($"Cleaning {directory}/{file.Name}, failed => {ex.Message}");
                        }
                    }
                    timer.Step($"Cleanup completed for directory {directory}, bytes cleaned: {bytesCleaned}, files {filesToClean.Length}/{allFiles.Length} purged");
                }
                catch (Exception directoryCleanupException)
                {
                    Log.Warn($"Failed to clean directory {directory}", directoryCleanupException);
                    timer.Step($"Cleanup for directory {directory} failed: {directoryCleanupException.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Failed to execute cleanup task", e);
            timer.Step($"Unexpected caller exception: {e.Message}");
        }
        finally
        {
            timer.Step($"Folder cleaning completed");
        }
    }

    /// <summary>
    /// Missing and read-only files are never selected. The comparison is strict and in UTC: with a
    /// TTL of 7 days, a file last written 8 days ago is outdated, while one written exactly 7 days
    /// ago is kept.
    /// </summary>
    private static bool IsFileOutdated(FileInfo file, IClock clock, TimeSpan ttl)
    {
        if (!file.Exists)
        {
            return false;
        }

        if (file.IsReadOnly)
        {
            return false;
        }
        if (ttl <= TimeSpan.Zero)
        {
            return false;
        }
        return clock.UtcNow - file.LastWriteTimeUtc > ttl;
    }
}
