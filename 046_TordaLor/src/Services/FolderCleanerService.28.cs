/*
 * Deletes files older than a configurable age from a set of registered directories, driven by a
 * timer from Observables.BlockingTimer. Callers register a directory through AddDirectory and
 * unregister it by disposing the returned handle. Setting FileTimeToLive or CleanupTimeout, or a
 * change in the number of directories, rebuilds the timer. On each tick the current directories
 * and ttl are read, every file under those directories is scanned recursively, and files last
 * written longer ago than the ttl are deleted. Failures are logged per file, per folder and
 * overall, so one error does not stop the rest of the pass.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    private readonly SourceList<DirectoryInfo> targetDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesObs;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Bind mirrors the source list into the read-only collection exposed by TargetDirectories;
        // the subscription lives until Anchors is disposed.
        targetDirectories.Connect().Bind(out targetDirectoriesObs).Subscribe().AddTo(Anchors);

        // Each emission recomputes which inner observable should run, and Switch drops the
        // previous one, so only the latest settings drive cleanup.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(
                _ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(
                            $"Reacting on target files changed, cleanup timeout: {CleanupTimeout}, file ttl: {FileTimeToLive}, directories: {targetDirectories.Count}"
                        );
                    }

                    // The timer is armed only when the timeout and ttl are both set and positive
                    // and at least one directory is registered. Lifted comparisons with null are
                    // false, so a null CleanupTimeout with a ttl of one day leaves the timer off.
                    if (CleanupTimeout > TimeSpan.Zero && (FileTimeToLive != null && FileTimeToLive > TimeSpan.Zero && targetDirectories.Count > 0))
                    {
                        return Observables.BlockingTimer(CleanupTimeout!.Value, "CleanupTimer");
                    }

                    // Switching to Never keeps the stream silent and disposes any timer that was
                    // running.
                    return Observable.Never<long>();
                }
            )
            .Switch()
            .Subscribe(() => CleanupList(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesObs;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal assignments avoids raising PropertyChanged, which would otherwise
            // rebuild the timer.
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
    /// Adding the same directory twice stores two entries, and each disposal removes only one of
    /// them.
    /// </summary>
    public IDisposable AddDirectory([NotNull] DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(
                $"Adding directory to cleanup folder service ({directoryInfo}) (new: {targetDirectories.Items.DumpToString()})"
            );
        }

        targetDirectories.Add(directoryInfo);
        return Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(
                        $"Removing directory from cleanup folder service ({directoryInfo}) (new: {targetDirectories.Items.DumpToString()})"
                    );
                }

                targetDirectories.Remove(directoryInfo);
            }
        );
    }

    private static void CleanupList(IClock clock, TimeSpan figuredttl, DirectoryInfo[] targets)
    {
        using var benchmark = new BenchmarkTimer($"Cleanup (ttl: {figuredttl})", Log);
        try
        {
            // A zero or negative ttl would make every file old enough, so the pass is skipped
            // instead.
            if (figuredttl <= TimeSpan.Zero)
            {
                benchmark.Step($"Skipping file cleanup because ttl is {figuredttl}");
                return;
            }

            benchmark.Step($"Cleaning up by TTL ({figuredttl.TotalDays:F1}days) folders: {targets.DumpToString()}");
            foreach (var targetDirectory in targets)
            {
                benchmark.Step($"Cleaning up folder {targetDirectory}");
                try
                {
                    // Refresh discards cached state so that Exists reflects the disk at the time
                    // of this pass.
                    targetDirectory.Refresh();
                    if (!targetDirectory.Exists)
                    {
                        benchmark.Step($"Skipping folder {targetDirectory} - doesn't exist");
                        continue;
                    }

                    // The full list is materialized before any deletion, so deleting files does
                    // not disturb the enumeration, and its length is reported in the summary.
                    var folderContentCandidates = targetDirectory.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var candidates = folderContentCandidates.Where(x => IsFileExpired(x, clock, figuredttl)).ToArray();
                    long size = 0;
                    for (var index = 0; index < candidates.Length; index++)
                    {
                        var candidate = candidates[index];
                        try
                        {
                            // The size is read before Delete so that it refers to the file that is
                            // about to be removed.
                            var fileSize = candidate.Length;
                            candidate.Delete();
                            benchmark.Step($"Cleaned up folder {targetDirectory} for file {candidate.Name} (size: {fileSize} bytes)");
                            // Only successful deletions add to size, while candidates.Length in
                            // the summary also counts files that failed to delete.
                            size += fileSize;
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to delete stale file {candidate.Name}", e);
                            benchmark.Step($"Cleaned up folder {targetDirectory} for file {candidate.Name}, error: {e.Message}");
                        }
                    }

                    benchmark.Step($"Cleaned up folder {targetDirectory} - {size} bytes, {candidates.Length} of {folderContentCandidates.Length}");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to cleanup folder {targetDirectory}", e);
                    benchmark.Step($"Cleaning up folder {targetDirectory}, error: {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Failed to cleanup files", e);
            benchmark.Step($"Failed to cleanup files: {e.Message}");
        }
        finally
        {
            benchmark.Step("Cleanup completed");
        }
    }

    /// <summary>
    /// A file that is missing or read-only is never treated as expired. For example, with the clock
    /// at 10:00, a last write at 08:00 and a ttl of 1h, the age is 2h, which is greater than 1h, so
    /// the file expires. An age exactly equal to the ttl does not expire.
    /// </summary>
    private static bool IsFileExpired(FileInfo fileInfo, IClock clock, TimeSpan ttl)
    {
        if (!fileInfo.Exists || fileInfo.IsReadOnly || ttl <= TimeSpan.Zero)
        {
            return false;
        }

        var fileAge = clock.UtcNow - fileInfo.LastWriteTimeUtc;
        var isTooOld = fileAge > ttl;
        return isTooOld;
    }
}
