/*
 * Periodically deletes files whose last write is older than a configured age from a changing set
 * of directories. The constructor builds a reactive pipeline: any change to FileTimeToLive,
 * CleanupTimeout or the directory count rebuilds the timer, and each tick runs CleanOldFiles on a
 * snapshot of the current directories. Callers register a directory with AddDirectory and
 * unregister it by disposing the returned handle. Subscriptions are added to Anchors, so they end
 * when the service is disposed.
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
    /// <summary>
    /// Changed only through AddDirectory and the handles it returns; it drives both the exposed
    /// collection and the schedule.
    /// </summary>
    private readonly SourceList<DirectoryInfo> targetFolders = new();
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Keeps a bound read-only mirror of the source list, which is exposed as
        // TargetDirectories.
        targetFolders.Connect()
            .Bind(out var targetDirectories)
            .Subscribe()
            .AddTo(Anchors);
        TargetDirectories = targetDirectories;

        // WhenAnyValue emits the current values on subscription, so a schedule is worked out at
        // once; the count stream triggers it again whenever a directory is added or removed.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetFolders.Connect().CountChanged().ToUnit())
            .Select(unit =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"Scheduling next clean in {CleanupTimeout}, FTTL: {FileTimeToLive}, dirs: {targetFolders.Count}");
                }

                // A null TimeSpan compares false against Zero, so any missing setting or an empty
                // list yields Never, and Switch then drops the pending timer. With CleanupTimeout
                // of 1 hour, FileTimeToLive of 7 days and two folders, a one-hour timer is
                // started.
                return CleanupTimeout > TimeSpan.Zero && FileTimeToLive > TimeSpan.Zero && targetFolders.Count > 0
                    ? Observables.BlockingTimer(CleanupTimeout.Value, "CleanupTimer")
                    : Observable.Never<long>();
            })
            .Switch()
            .Subscribe(x =>
            {
                // ToArray takes a snapshot, so adding or removing directories while a clean runs
                // does not disturb the loop.
                CleanOldFiles(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetFolders.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories { get; }

    /// <summary>
    /// Catches errors per file, per folder and for the whole job, logs them as warnings and records
    /// them as benchmark steps, so one failure does not stop the remaining work.
    /// </summary>
    private static void CleanOldFiles(IClock clock, TimeSpan minAge, DirectoryInfo[] targetFolders)
    {
        using var benchmark = new BenchmarkTimer($@"Cleaning app temporary folders, age={minAge}", Log);
        try
        {
            if (minAge > TimeSpan.Zero)
            {
                benchmark.Step($@"Cleaning up files older than {minAge.TotalDays:F1} days, folders: {targetFolders.DumpToString()}");
                for (var index = 0; index < targetFolders.Length; index = index + 1)
                {
                    var folder = targetFolders[index];
                    benchmark.Step($@"Checking {folder}");
                    try
                    {
                        // Refresh makes Exists reflect the disk now rather than a cached state,
                        // since a folder can appear or vanish between ticks.
                        folder.Refresh();
                        if (!folder.Exists)
                        {
                            benchmark.Step($@"{folder} doesn't exist yet");
                            continue;
                        }

                        // Recurses into subdirectories, but only files are deleted; empty
                        // subdirectories stay.
                        var allFiles = folder.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                        var fileBatch = allFiles
                            .Where(x => MustDeleteFile(x, clock, minAge))
                            .ToArray();
                        long freedSize = 0;
                        for (var i = 0; i < fileBatch.Length; i++)
                        {
                            var fileInfo = fileBatch[i];
                            try
                            {
                                // Length is read before Delete so the freed size can still be
                                // counted; a failed delete adds nothing to freedSize.
                                var fileSize = fileInfo.Length;
                                fileInfo.Delete();
                                benchmark.Step($@"Deleted {folder} {fileInfo.Name}, size: {fileSize}");
                                freedSize += fileSize;
                            }
                            catch (Exception ex)
                            {
                                Log.Warn($@"Failed to delete old file {fileInfo.Name}", ex);
                                benchmark.Step($@"Deleted {folder} {fileInfo.Name} failed, msg: {ex.Message}");
                            }
                        }

                        benchmark.Step($@"Stats for {folder}: delete {freedSize} bytes & remove {fileBatch.Length} files (total files count: {allFiles.Length})");
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($@"Error occured while trying to clean up temporary folder {folder}", ex);
                        benchmark.Step($@"Checking {folder} failed, msg: {ex.Message}");
                    }
                }
            }
            else
            {
                benchmark.Step($@"minAge={minAge:c} <= 0, skipping");
            }
        }
        catch (Exception e)
        {
            Log.Warn("Error occured while performing cleaning job", e);
            benchmark.Step("Cleaning job failed, msg: " + e.Message);
        }
        finally
        {
            benchmark.Step("Done");
        }
    }

    /// <summary>
    /// Age is measured from the last write in UTC. With a 7-day limit, a file last written 10 days
    /// ago is deleted, while one written 3 days ago, or any read-only file, is kept.
    /// </summary>
    private static bool MustDeleteFile(FileInfo entry, IClock clock, TimeSpan fileTimeToLive) => entry.Exists && !entry.IsReadOnly && fileTimeToLive > TimeSpan.Zero && clock.UtcNow - entry.LastWriteTimeUtc > fileTimeToLive;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Returning early avoids a change notification, so setting the same value does not
            // rebuild and restart the timer.
            if (Nullable.Equals(fileTimeToLive, value))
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
            if (Nullable.Equals(cleanupTimeout, value))
            {
                return;
            }

            cleanupTimeout = value;
            RaisePropertyChanged(nameof(CleanupTimeout));
        }
    }

    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($@"Adding folder {directory} to cleaner service, current items: {targetFolders.Items.DumpToString()}");
        }

        targetFolders.Add(directory);
        // The handle removes the same DirectoryInfo instance that was added, which updates the
        // count and the schedule.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Removing folder {directory} from cleaner service, current items: {targetFolders.Items.DumpToString()}");
            }

            targetFolders.Remove(directory);
        });
    }
}
