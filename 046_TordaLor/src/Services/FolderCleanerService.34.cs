/*
 * Periodically deletes files older than a time-to-live from a set of registered directories.
 * Directories sit in a source list that is mirrored into a read-only collection, and each caller
 * gets back a disposable that unregisters its directory. Any change to the time-to-live, the
 * cleanup timeout or the directory count rebuilds the schedule: when all three are usable a timer
 * of CleanupTimeout drives cleanup, otherwise nothing is scheduled. Each cleanup works on a
 * snapshot of the directories and recursively removes writable files whose last write is older
 * than the time-to-live, logging each step and carrying on past errors.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
    private static readonly IFluentLog Log = TypeExtensions.PrepareLogger(typeof(FolderCleanerService));
    private readonly SourceList<DirectoryInfo> listOfPaths = new SourceList<DirectoryInfo>();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // The binding keeps targetDirectories in step with listOfPaths, and adding the
        // subscription to Anchors ends it when the service is disposed.
        listOfPaths
            .Connect()
            .Bind(out var listOfPathsReadonly)
            .Subscribe()
            .AddTo(Anchors);

        targetDirectories = listOfPathsReadonly;
            
        var settingsChangeTrigger = this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout).ToUnit();
        var targetFolderSetChangeTrigger = listOfPaths.Connect().CountChanged().ToUnit();
            
        // Switch drops the previous timer whenever a trigger fires, so only the latest settings
        // and directory set drive cleanup, and each tick passes a fresh array snapshot of the
        // directories.
        settingsChangeTrigger.Merge(targetFolderSetChangeTrigger)
            .Select(
                _ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Trigger cleanup scheduler, cleanupTimeout: {CleanupTimeout}, fileTimeToLive: '{FileTimeToLive}', targetDirectories count: {listOfPaths.Count}");
                    }
                    // A null TimeSpan? compares false, so an unset timeout or TTL disables
                    // scheduling. For example, CleanupTimeout of one hour with FileTimeToLive null
                    // yields Never.
                    if (CleanupTimeout > TimeSpan.Zero && FileTimeToLive > TimeSpan.Zero && listOfPaths.Count > 0)
                    {
                        return Observables.BlockingTimer(CleanupTimeout.Value, "Folder cleanup timer");
                    }

                    // Never keeps the switched stream silent, which also cancels any timer from
                    // the earlier settings.
                    return Observable.Never<long>();
                })
            .Switch()
            .Subscribe(() => CleanupIfNeeded(clock, FileTimeToLive ?? TimeSpan.MaxValue, listOfPaths.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Equal values, null to null included, return early and raise no notification, so the
            // schedule is not rebuilt needlessly.
            if (TimeSpan.Equals(FileTimeToLive, value))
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
            if (TimeSpan.Equals(CleanupTimeout, value))
            {
                return;
            }
            cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Disposing the returned handle removes this directory, which changes the count and
    /// reschedules cleanup.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled) { Log.Debug($"Adding directory {directory} to listOfPaths, current:\n{listOfPaths.Items.DumpToString()}"); }
        listOfPaths.Add(directory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) { Log.Debug($"Removing directory {directory} from listOfPaths, current:\n{listOfPaths.Items.DumpToString()}"); }
            listOfPaths.Remove(directory);
        });
    }

    /// <summary>
    /// Nested try blocks bound each failure: a failed file skips only that file, a failed directory
    /// skips only that directory.
    /// </summary>
    private static void CleanupIfNeeded(
        IClock clock,
        TimeSpan ttl,
        DirectoryInfo[] targetDirectories)
    {
        using (var timer = new BenchmarkTimer($"Cleaning up directories with ttl: {ttl}", Log))
        {
            try
            {
                // A null TTL reaches here as TimeSpan.MaxValue, which passes this guard, but no
                // file age can exceed it, so nothing is deleted.
                if (ttl <= TimeSpan.Zero)
                {
                    timer.Step($"Cleanup is not needed, TTL is set to {ttl}");
                    return;
                }

                timer.Step($"Start cleaning.. ttl: {ttl.TotalDays:0.##}, directories: {targetDirectories.DumpToString()}");
                foreach (var targetDirectory in targetDirectories)
                {
                    timer.Step($"Working at {targetDirectory}..");
                    try
                    {
                        // Refresh is needed because DirectoryInfo caches its state, and Exists
                        // could otherwise be stale since the last tick.
                        targetDirectory.Refresh();
                        if (!targetDirectory.Exists)
                        {
                            timer.Step($"{targetDirectory} does not exist, skipping");
                            continue;
                        }

                        // The listing is fully materialized before any deletion, so removing files
                        // cannot disturb the enumeration.
                        var allFiles = targetDirectory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var filesToDelete = allFiles.Where(item => ShouldBeRemoved(item, clock, ttl)).ToArray();

                        long deletedSize = 0;
                        for (var index = 0; index < filesToDelete.Length; index++)
                        {
                            var fileInfo = filesToDelete[index];
                            try
                            {
                                // The size is read before Delete because it is only available
                                // while the file exists.
                                var fileSize = fileInfo.Length;
                                fileInfo.Delete();
                                timer.Step($"{targetDirectory} Removing {fileInfo.Name}, size: {fileSize}");
                                deletedSize += fileSize;
                            }
                            catch (Exception ex)
                            {
                                Log.Warn("Failed to delete a file: " + fileInfo.Name, ex);
                                timer.Step($"{targetDirectory} Failed to delete {fileInfo.Name} : {ex.Message}");
                            }
                        }
                        // "left" reports candidates against total files found, not how many remain
                        // after failed deletions.
                        timer.Step($"{targetDirectory} deleted {deletedSize}, left {filesToDelete.Length}/{allFiles.Length} files to clear");
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"Error cleaning up directory {targetDirectory}", ex);
                        timer.Step($"{targetDirectory} Error cleaning up directory: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to clean up directories", ex);
                timer.Step("Failed to clean up directories: " + ex.Message);
            }
            finally
            {
                timer.Step("Cleanup completed");
            }
        }
    }

    private static bool ShouldBeRemoved(FileInfo fileInfo, IClock clock, TimeSpan ttl)
    {
        if (!fileInfo.Exists || fileInfo.IsReadOnly || ttl <= TimeSpan.Zero)
        {
            return false;
        }
            
        // Age must strictly exceed the TTL: with a TTL of 7 days, a file last written 8 days ago
        // is removed, one written exactly 7 days ago is kept. Missing and read-only files are
        // never removed.
        return (clock.UtcNow - fileInfo.LastWriteTimeUtc) > ttl;
    }
}
