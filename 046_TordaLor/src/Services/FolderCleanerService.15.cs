/*
 * Periodically deletes files older than a time-to-live from a changing set of directories.
 * Registered directories are held in a DynamicData source list and mirrored into a read-only bound
 * collection. Any change to the TTL, the cleanup interval or the directory count rebuilds the
 * timer through Switch, so only the newest settings drive sweeps. Invalid settings or an empty
 * list leave it on a never-firing observable. Each tick walks every directory recursively and
 * deletes qualifying files, logging per-file and per-directory results and catching errors so one
 * failure does not end the sweep.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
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
    /// Filled by AddDirectory and emptied by the disposables it returns; each change in its count
    /// restarts the timer.
    /// </summary>
    private readonly SourceList<DirectoryInfo> targetDirectoriesSource = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesList;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(
        IClock clock)
    {
        // Mirrors the source into targetDirectoriesList, which backs TargetDirectories; the
        // subscription is added to Anchors so it lives as long as the service.
        targetDirectoriesSource
            .Connect()
            .Bind(out targetDirectoriesList)
            .Subscribe()
            .AddTo(Anchors);

        // Settings changes and directory count changes are merged, so either one re-evaluates
        // whether a timer should run.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectoriesSource.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Changed parameters - timeout: {CleanupTimeout}, ttl: {FileTimeToLive}, total candidates: {targetDirectoriesSource.Count}");
                }

                // For example, CleanupTimeout of one hour with FileTimeToLive null yields Never,
                // so nothing is swept until both are positive and at least one directory is
                // registered.
                if (CleanupTimeout == null || CleanupTimeout <= TimeSpan.Zero || FileTimeToLive == null || FileTimeToLive.Value <= TimeSpan.Zero || targetDirectoriesSource.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                // Switch drops the previous timer whenever a new one is selected; each tick then
                // passes a snapshot array of the current directories, so later list edits do not
                // affect a sweep in progress.
                return Observables.BlockingTimer(CleanupTimeout.Value, nameof(FolderCleanerService));
            })
            .Switch()
            .Subscribe(() => RemoveOldFiles(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray()))
            .AddTo(Anchors);
    }

    private static void RemoveOldFiles(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directories)
    {
        using var benchmark = new BenchmarkTimer($"Sweep old directories with ttl={fileTimeToLive}", Log);
        try
        {
            // The method is static and takes the TTL as an argument, so it checks the value again
            // instead of relying on the caller's guard.
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                benchmark.Step($"Invalid ttl ({fileTimeToLive}) value specified, skipping cleanup");
                return;
            }

            benchmark.Step($"Using clusters:{Environment.NewLine}{directories.DumpToString()}{Environment.NewLine}OlderThan: {fileTimeToLive.TotalDays} day(s)");

            // Captures clock and TTL so the check can be passed to Where as a method group.
            bool IsOld(FileInfo fi)
            {
                return IsOldFile(fi, clock, fileTimeToLive);
            }

            foreach (var directory in directories)
            {
                benchmark.Step($"Sweeping directory {directory}");
                try
                {
                    // Refresh re-reads the disk so Exists reflects the current state rather than
                    // cached data from when the DirectoryInfo was created.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        benchmark.Step($"Directory {directory} does not exist, skipping cleanup");
                        continue;
                    }

                    // Materialized before any deletion so enumeration does not run while files are
                    // being removed; the total is used in the summary.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var candidates = allFiles.Where(IsOld).ToArray();
                    long freedSize = 0;
                    for (var i = 0; i < candidates.Length; i++)
                    {
                        var fileInfo = candidates[i];
                        try
                        {
                            // The size is read before Delete so it is captured while the file
                            // still exists.
                            var fileInfoSize = fileInfo.Length;
                            fileInfo.Delete();
                            benchmark.Step($"Dir: {directory}, Removed {fileInfo.Name}, {fileInfoSize} bytes");
                            freedSize += fileInfoSize;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to remove {fileInfo.Name}", ex);
                            benchmark.Step($"Dir: {directory}, failed to remove {fileInfo.Name}, error: {ex.Message}");
                        }
                    }

                    benchmark.Step($"Dir: {directory}, freed: {freedSize} bytes, removed {candidates.Length} of {allFiles.Length} total files");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to clean folder {directory}", ex);
                    benchmark.Step($"Dir: {directory} failed to access the directory, error: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to clean old files", ex);
            benchmark.Step($"Error: {ex.Message}");
        }
        finally
        {
            // Logged on every exit path, including the early return for an invalid TTL.
            benchmark.Step("Epitaphium");
        }
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesList;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Equal values raise no notification, which avoids needlessly restarting the timer.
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

    public IDisposable AddDirectory(DirectoryInfo targetDirectory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Added directory {targetDirectory}, new list: {targetDirectoriesSource.Items.DumpToString()}");
        }

        targetDirectoriesSource.Add(targetDirectory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removed directory {targetDirectory}, new list: {targetDirectoriesSource.Items.DumpToString()}");
            }

            targetDirectoriesSource.Remove(targetDirectory);
        });
    }

    private static bool IsOldFile(FileInfo fileInfo, IClock clock, TimeSpan fileTimeToLive)
    {
        // Missing and read-only files are never treated as old.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        // Strict comparison: with a TTL of 7 days, a file last written 8 days ago is old, while
        // one written exactly 7 days ago is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > fileTimeToLive;
    }
}
