/*
 * Deletes files older than a configured age from a set of registered directories, on a timer.
 * AddDirectory registers a directory and returns a handle that unregisters it when disposed. The
 * directory list feeds both a read-only bound collection and the scheduling pipeline. Any change
 * to either time setting or to the directory count replaces the running timer. Each timer tick
 * runs Cleanup on a snapshot of the current directories.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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

    /// <summary>
    /// Changed only by AddDirectory and by the disposers it returns.
    /// </summary>
    private readonly SourceList<DirectoryInfo> targetDirectoriesSource = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;

    private TimeSpan? fileTimeToLive;

    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        targetDirectoriesSource
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);
        // Switch drops the previous timer whenever a new inner observable arrives, so only the
        // latest configuration schedules cleanups. For example, setting CleanupTimeout to zero
        // swaps in Never and stops cleanups until a valid value is set again.
        Observable.Merge(new[] {this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout).ToUnit(), targetDirectoriesSource.Connect().CountChanged().ToUnit()})
            .Select(_ =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"Observable source changed - {CleanupTimeout}/{FileTimeToLive}/{targetDirectoriesSource.Count}");
                // Example: CleanupTimeout of 1 hour and FileTimeToLive of 7 days with no
                // directories still yields Never, so no timer runs until a directory is added.
                if (CleanupTimeout == null || CleanupTimeout <= TimeSpan.Zero || FileTimeToLive == null || FileTimeToLive <= TimeSpan.Zero || targetDirectoriesSource.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(CleanupTimeout.Value, default, default);
            })
            .Switch()
            .Subscribe(() => Cleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray()))
            .AddTo(Anchors);
    }

    /// <summary>
    /// Failures are caught at three levels (per file, per directory and overall), so one bad file
    /// or directory does not stop the rest; progress and errors are reported as benchmark steps.
    /// </summary>
    private static void Cleanup(IClock clock, TimeSpan fileTtl, DirectoryInfo[] directories)
    {
        using var benchmark = new BenchmarkTimer($"[FolderCleaner.Cleanup] {fileTtl}", Log, nameof(Cleanup));
        try
        {
            // A non-positive time-to-live ends the run before any directory is touched.
            if (fileTtl <= TimeSpan.Zero)
            {
                benchmark.Step($"Invalid ttl converted to MaxValue: {fileTtl}");
                return;
            }

            benchmark.Step($"Retention {fileTtl.TotalDays:F2} days for directories: {directories.DumpToString()}");
            for (var i = 0; i < directories.Length; i++)
            {
                var directory = directories[i];
                benchmark.Step($"Checking stale files inside {directory}");
                try
                {
                    // Refresh makes Exists reflect the disk now rather than the state cached when
                    // the DirectoryInfo was created.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        benchmark.Step($"Directory {directory} doesn't exist, nothing to clean up");
                        continue;
                    }

                    // Includes files in all subdirectories; the list is kept as an array so its
                    // total can be reported alongside the stale count.
                    var allFiles = directory.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var staleFiles = allFiles.Where(x => IsStale(x, clock, fileTtl)).ToArray();

                    ulong cleanedUpSize = 0;
                    for (var index = 0; index < staleFiles.Length; index++)
                    {
                        var fileInfo = staleFiles[index];
                        try
                        {
                            // The size is read before Delete, and it is added to the total only
                            // after the delete succeeds.
                            var fileSize = (ulong)fileInfo.Length;
                            fileInfo.Delete();
                            benchmark.Step($"Inside {directory} deleted stale file {fileInfo.Name} (size: {fileSize} bytes)");
                            cleanedUpSize += fileSize;
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to deleted stale file {fileInfo.Name}", e);
                            benchmark.Step($"Inside {directory} couldn't delete file {fileInfo.Name} due to error {e.Message}");
                        }
                    }

                    benchmark.Step($"Inside {directory} cleaned up {cleanedUpSize} bytes for stale {staleFiles.Length} files, total {allFiles.Length}");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to cleanup directory {directory}", e);
                    benchmark.Step($"Failed to cleanup directory {directory} due to error {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Unhandled exception during folder cleaner process", e);
            benchmark.Step($"Skipping cleanup process due to unhandled error {e.Message}");
        }
        finally
        {
            benchmark.Step("Done");
        }
    }

    private static bool IsStale(FileInfo file, IClock clock, TimeSpan fileTtl)
    {
        // Missing or read-only files never count as stale, so they are always kept.
        if (!file.Exists || file.IsReadOnly || fileTtl <= TimeSpan.Zero)
        {
            return false;
        }

        // Example: last write 10 days ago with a 7-day time-to-live gives 10 > 7, so the file is
        // stale; a file exactly 7 days old is kept because the comparison is strict.
        return clock.UtcNow - file.LastWriteTimeUtc > fileTtl;
    }


    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Assigning the current value raises no change notification, so the cleanup timer is
            // not restarted.
            if (Equals(FileTimeToLive, value))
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
            if (Equals(CleanupTimeout, value))
            {
                return;
            }

            cleanupTimeout = value;
            RaisePropertyChanged(nameof(CleanupTimeout));
        }
    }

    /// <summary>
    /// Each call adds one entry; disposing the returned handle removes this same DirectoryInfo
    /// instance, and that change in count reschedules or stops the timer.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo target)
    {
        if (Log.IsDebugEnabled) Log.Debug($"Adding target to cleanup: {target}...\nCurrent targets: {targetDirectoriesSource.Items.DumpToString()}");
        targetDirectoriesSource.Add(target);

        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) Log.Debug($"Removing target to cleanup: {target}...\nCurrent targets: {targetDirectoriesSource.Items.DumpToString()}");
            targetDirectoriesSource.Remove(target);
        });
    }
}
