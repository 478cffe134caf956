/*
 * Deletes files older than a configured age from a set of registered directories on a repeating
 * timer. Callers register directories with AddDirectory, and the returned disposable unregisters
 * them; the list lives in a SourceList that is mirrored into a read-only bound collection. Any
 * change to either time setting or to the directory count rebuilds the schedule, and Switch drops
 * the previous timer. A new timer starts only when both settings are positive and at least one
 * directory is registered. On each tick RunCleanup walks a snapshot of the directories recursively
 * and deletes the files IsDeprecated selects, logging failures per file, per directory and overall
 * so one failure does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger(nameof(FolderCleanerService));

    private readonly SourceList<DirectoryInfo> targetDirectoriesSource = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Bind keeps targetDirectories in step with the source list, and the subscription is held
        // in Anchors with the schedule subscription below.
        targetDirectoriesSource
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectoriesSource.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"Cleaner configuration updated: {CleanupTimeout}, {FileTimeToLive}, target count: {targetDirectoriesSource.Count}");
                // Comparisons against a null TimeSpan? are false, so null, zero or negative
                // settings all disable cleanup. For example, CleanupTimeout = null yields Never
                // and no run happens.
                if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectoriesSource.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return CleanupTimeout.Value.BlockingTimer("file cleanup");
            })
            .Switch()
            .Subscribe(() => RunCleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray()))
            .AddTo(Anchors);
    }

    private static void RunCleanup(IClock clock, TimeSpan ttl, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Cleaning folder cache, timeout: {ttl}", Log);
        try
        {
            if (ttl <= TimeSpan.Zero)
            {
                timer.Step($"Skipping folder clean cache, because timeout==0, delay: {ttl}");
                return;
            }
            timer.Step($"Starting purging of {ttl.TotalDays:F0}d old files in {directories.DumpToString()}");
            for (var index = 0; index < directories.Length; index++)
            {
                var directory = directories[index];
                timer.Step($"Refreshing directory {directory}...");
                try
                {
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        timer.Step($"Directory {directory} not found, nothing to cleanup");
                        continue;
                    }

                    // The file list and the candidate list are both materialized before any
                    // deletion, so deleting does not alter what is being enumerated.
                    var filesToCheck = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var removeFilesCandidates = filesToCheck.Where(x => IsDeprecated(x, clock, ttl)).ToArray();
                    var totalBytes = 0L;
                    for (var j = 0; j < removeFilesCandidates.Length; j++)
                    {
                        var fileInfo = removeFilesCandidates[j];
                        try
                        {
                            // The size is read and added to the total before Delete runs.
                            var fileSize = fileInfo.Length;
                            totalBytes += fileSize;
                            timer.Step($"Removing outdated file {directory}/{fileInfo.Name} [{fileSize}]");
                            fileInfo.Delete();
                        }
                        catch (Exception ex)
                        {
                            Log.Warn("Failed to remove file " + fileInfo.Name, ex);
                            timer.Step($"Failed to remove file {directory}/{fileInfo.Name} - {ex.Message}");
                        }
                    }

                    timer.Step($"Finished cleanup of {directory}. Deleted: {totalBytes}b, stale: {removeFilesCandidates.Length}, total total: {filesToCheck.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to execute target directory {directory} cleanup", ex);
                    timer.Step($"Failed to execute target directory {directory} cleanup: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to execute cleanup", ex);
            timer.Step($"Failed to execute cleanup: {ex.Message}");
        }
        finally
        {
            timer.Step("Finished temporary files cleanup");
        }
    }

    private static bool IsDeprecated(FileInfo fileInfo, IClock clock, TimeSpan ttl)
    {
        // Missing or read-only files and a non-positive TTL never make a file a candidate.
        if (!fileInfo.Exists)
        {
            return false;
        }

        if (fileInfo.IsReadOnly)
        {
            return false;
        }

        if (ttl <= TimeSpan.Zero)
        {
            return false;
        }

        // The comparison is strict. With a TTL of 7 days, a file last written 8 days ago is
        // deleted, but one written exactly 7 days ago is kept.
        return (clock.UtcNow - fileInfo.LastWriteTimeUtc) > ttl;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Writing the same value raises no change notification, so the running timer is not
            // restarted.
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

    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory to cleanup list: {directory}, targets:\n\t{targetDirectoriesSource.Items.DumpToString()}");
        }
        // Adding a directory changes the count, which reschedules the cleanup timer.
        targetDirectoriesSource.Add(directory);
        // Disposing removes one matching entry from the list, and that count change reschedules or
        // stops the timer.
        return System.Reactive.Disposables.Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory from cleanup list: {directory}, targets:\n\t{targetDirectoriesSource.Items.DumpToString()}");
            }
            targetDirectoriesSource.Remove(directory);
        });
    }
}
