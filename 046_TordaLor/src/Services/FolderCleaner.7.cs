/*
 * Periodically deletes files older than a configured age from a set of registered directories.
 * Callers register a directory with AddDirectory and unregister it by disposing the returned
 * handle. The list is mirrored into a read-only bound collection. The constructor merges changes
 * to FileTimeToLive, CleanupTimeout and the directory count into one stream. Each change starts a
 * fresh timer, or a stream that never fires when a setting is missing or non-positive or no
 * directories are registered. Each tick runs a logged cleanup pass over a snapshot of the
 * directories.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleaner).PrepareLogger();

    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private readonly SourceList<DirectoryInfo> targetDirectoriesInternal;
    
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;
    
    public FolderCleaner(IClock clock)
    {
        // The binding subscription is added to Anchors, so disposing the cleaner stops mirroring
        // into TargetDirectories.
        targetDirectoriesInternal = new SourceList<DirectoryInfo>();
        targetDirectoriesInternal
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        // Switch drops the previous timer on every change, so only the latest settings drive
        // ticks; changing CleanupTimeout from one hour to ten minutes restarts the schedule at ten
        // minutes instead of adding a second timer.
        Observable.Merge(
                this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                    .ToUnit(),
                targetDirectoriesInternal.Connect()
                    .CountChanged()
                    .ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Timeout settings changed {nameof(CleanupTimeout)} = {CleanupTimeout}, {nameof(FileTimeToLive)} = {FileTimeToLive}, targetFolders count: {targetDirectoriesInternal.Count}");
                }

                // Returning Never parks the pipeline without completing it, so a later valid
                // change can start a timer again.
                if (CleanupTimeout is null ||
                    CleanupTimeout <= TimeSpan.Zero ||
                    FileTimeToLive is null ||
                    FileTimeToLive <= TimeSpan.Zero ||
                    targetDirectoriesInternal.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(CleanupTimeout.Value, nameof(FolderCleaner));
            })
            .Switch()
            .Subscribe(() =>
                {
                    // Falling back to TimeSpan.MaxValue means no file can be older than the
                    // threshold, so a null value deletes nothing.
                    var fileTimeoutLocal = FileTimeToLive ?? TimeSpan.MaxValue;
                    // The array is a snapshot, so directories added or removed during a pass do
                    // not change what that pass walks.
                    CleanupDirectories(clock, fileTimeoutLocal, targetDirectoriesInternal.Items.ToArray());
                })
            .AddTo(Anchors);
    }

    private static void CleanupDirectories(IClock clock, TimeSpan expiration, DirectoryInfo[] directories)
    {
        using var logger = new BenchmarkTimer($"Log files cleaning. Threshold: {expiration}", Log);

        try
        {
            if (expiration <= TimeSpan.Zero)
            {
                logger.Step($"EXPIRATION less than zero: {expiration}");
                return;
            }
            logger.Step($"Expiration: {expiration.TotalDays:F2} days, directories: {directories.DumpToString()}");

            for (var index = 0; index < directories.Length; index++)
            {
                var directory = directories[index];
                logger.Step($"[{directory}] Processing directory");
                try
                {
                    // DirectoryInfo caches its state, so Refresh is needed for Exists to notice a
                    // directory removed after registration.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        logger.Step($"[{directory}] Not found");
                        continue;
                    }
                    
                    // Files are collected recursively and materialized before any deletion, so
                    // deleting files does not disturb the enumeration.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var viableFiles = allFiles.Where(x => IsOlderThan(x, clock, expiration)).ToArray();
                    
                    var totalSizeBytes = 0L;
                    for (var fileIndex = 0; fileIndex < viableFiles.Length; fileIndex++)
                    {
                        var file = viableFiles[fileIndex];
                        try
                        {
                            // Length is read before Delete, and it is added to the total only
                            // after Delete succeeds, so failed files do not inflate
                            // totalSizeBytes.
                            var length = file.Length;
                            file.Delete();
                            logger.Step($"[{directory}] Deleting file, path: {file.Name}, length: {length}");
                            totalSizeBytes += length;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to clean file, path: {file.Name}", ex);
                            logger.Step($"[{directory}] Failed to clean file, path: {file.Name}, ex: {ex.Message}");
                        }
                    }
                    
                    logger.Step($"[{directory}] Deleted, totalSize: {totalSizeBytes} bytes, deleted files: {viableFiles.Length}/{allFiles.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to cleanup directory: {directory}", ex);
                    logger.Step($"[{directory}] Failed to clean directory, ex: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to cleanup directories", ex);
            logger.Step($"Failed to cleanup directories, ex: {ex.Message}");
        }
        finally
        {
            logger.Step("Finished cleanup of all directories");
        }
    }

    /// <summary>
    /// Missing and read-only files never qualify. The comparison is strict: with the clock at 10:00
    /// UTC and a six-hour timeout, a file last written at 02:00 is eight hours old and is eligible,
    /// but one written at 04:00 is not.
    /// </summary>
    private static bool IsOlderThan(FileInfo file, IClock clock, TimeSpan timeout)
    {
        if (!file.Exists || file.IsReadOnly)
        {
            return false;
        }

        if (timeout <= TimeSpan.Zero)
        {
            return false;
        }
        return clock.UtcNow - file.LastWriteTimeUtc > timeout;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;
    
    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // The change is raised only when the value differs, so assigning the same value does
            // not restart the cleanup timer.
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
    /// Disposing the returned handle removes this DirectoryInfo instance. That changes the count,
    /// which re-evaluates the schedule and can stop the timer when the last directory is removed.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding target directory: {directory}, total directories: {targetDirectoriesInternal.Items.DumpToString()}");
        }

        targetDirectoriesInternal.Add(directory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing target directory: {directory}, total directories: {targetDirectoriesInternal.Items.DumpToString()}");
            }
            targetDirectoriesInternal.Remove(directory);
        });
    }
}
