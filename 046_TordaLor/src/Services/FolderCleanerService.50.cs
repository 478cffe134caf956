/*
 * Periodically deletes files whose last write time is older than a time to live, from a set of
 * registered directories and all their subdirectories. Callers register a directory with
 * AddDirectory and unregister it by disposing the returned handle. The list is mirrored into a
 * read-only bound collection. Any change to the time to live, the cleanup interval or the
 * directory count rebuilds the schedule. A timer runs only while both values are positive and at
 * least one directory is registered, and each tick scans a snapshot of the directories. Errors on
 * single files or directories are logged and the scan moves on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    private readonly SourceList<DirectoryInfo> targetDirectoriesSource = new();
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Bind exposes the source list as a read-only collection. The subscription is kept in
        // Anchors, so it ends when the service is disposed.
        targetDirectoriesSource
            .Connect()
            .Bind(out var targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        TargetDirectories = targetDirectories;

        // Merging the property changes with the count changes re-evaluates the schedule whenever
        // any of the three inputs changes. WhenAnyValue also emits the current values on
        // subscribe, so the first evaluation happens at construction.
        Observable.Merge(
                this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout).ToUnit(),
                targetDirectoriesSource.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"CleanupTimeout: {CleanupTimeout}, file cleanup {FileTimeToLive}, directories: {targetDirectoriesSource.Count}");
                }
                
                // Any comparison with a null TimeSpan? is false, so null counts as disabled, just
                // like zero or negative values. For example, a CleanupTimeout of 1 hour with a
                // null FileTimeToLive yields Never, and no cleanup runs.
                if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectoriesSource.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                var cleanupTimeout = CleanupTimeout;
                // Switch disposes the previous timer when a new observable is selected, so only
                // the latest settings drive cleanup. Value is safe here because the check above
                // rejected null.
                return Observables.BlockingTimer(cleanupTimeout.Value, "FolderCleanerService");
            })
            .Switch()
            .Subscribe(() => RemoveOldFiles(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories { get; }

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // When the values are equal, including both null, the setter returns early, so no
            // change notification fires and the timer is not restarted.
            if (Nullable.Equals(FileTimeToLive, value))
            {
                return;
            }

            fileTimeToLive = value;
            RaisePropertyChanged(nameof(FileTimeToLive));
        }
    }

    public TimeSpan? CleanupTimeout
    {
        get => cleanupTimeout;
        set
        {
            if (Nullable.Equals(CleanupTimeout, value))
            {
                return;
            }

            cleanupTimeout = value;
            RaisePropertyChanged(nameof(CleanupTimeout));
        }
    }

    /// <summary>
    /// Each call adds one entry, so a directory instance added twice is scanned twice per tick
    /// until both handles are disposed.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding target directory {directoryInfo}, current targets: {targetDirectoriesSource.Items.DumpToString()}");
        }

        targetDirectoriesSource.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing target directory {directoryInfo}, current targets: {targetDirectoriesSource.Items.DumpToString()}");
            }

            targetDirectoriesSource.Remove(directoryInfo);
        });
    }

    private static void RemoveOldFiles(IClock clock, TimeSpan ttl, params DirectoryInfo[] targets)
    {
        using var benchmark = new BenchmarkTimer($"Files cleanup (TTL: {ttl})", Log);
        try
        {
            // This guards direct calls. The scheduler passes TimeSpan.MaxValue when the time to
            // live is null, which makes no file count as old.
            if (ttl <= TimeSpan.Zero)
            {
                benchmark.Step($"Invalid time to live: {ttl}");
                return;
            }

            benchmark.Step($"Removing old files (ttl: {ttl.TotalDays} days). Targets: {targets.DumpToString()})");
            foreach (var directoryInfo in targets)
            {
                benchmark.Step($"Cleaning up directory {directoryInfo}");
                try
                {
                    // Refresh reloads the cached state, so Exists reflects the disk at scan time
                    // rather than when the DirectoryInfo was created.
                    directoryInfo.Refresh();
                    if (!directoryInfo.Exists)
                    {
                        benchmark.Step($"Directory {directoryInfo} does not exist, skipping");
                        continue;
                    }

                    // The file list is taken once, up front. Only files are removed; emptied
                    // subdirectories are left in place.
                    var allFiles = directoryInfo.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var oldFiles = allFiles.Where(x => IsOldFile(x, clock, ttl)).ToArray();
                    long totalBytesFreed = 0;
                    for (var i = 0; i < oldFiles.Length; i++)
                    {
                        var oldFile = oldFiles[i];
                        try
                        {
                            var fileSize = oldFile.Length; // oldFile.Length throws exception if file was deleted
                            totalBytesFreed += fileSize;
                            benchmark.Step($"Removing old {directoryInfo}->{oldFile.Name} (size: {fileSize} bytes)");
                            oldFile.Delete();
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to delete old cached file {oldFile.Name}", ex);
                            benchmark.Step($"Failed to remove old {directoryInfo}->{oldFile.Name}: {ex.Message}");
                        }

                    }

                    benchmark.Step($"Files deleted from {directoryInfo}, space freed: {totalBytesFreed} bytes (found {oldFiles.Length} files out of {allFiles.Length})");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to access files in {directoryInfo}", ex);
                    benchmark.Step($"Failed to access directory {directoryInfo}: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to save image to cache", ex);
            benchmark.Step("Failed to save image to cache: " + ex.Message);
        }
        finally
        {
            // This runs even after the early return for an invalid time to live.
            benchmark.Step("All operations complete");
        }
    }

    private static bool IsOldFile(FileInfo fileInfo, IClock clock, TimeSpan ttl)
    {
        // Missing and read-only files are never treated as old.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || ttl <= TimeSpan.Zero)
        {
            return false;
        }
        
        // The comparison is strict. With a time to live of 7 days, a file last written 8 days ago
        // is old, while one written exactly 7 days ago is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > ttl;
    }
}
