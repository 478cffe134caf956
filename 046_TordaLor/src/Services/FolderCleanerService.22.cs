/*
 * Deletes files older than a time-to-live from a set of registered directories when a timer fires.
 * Callers register a directory with AddDirectory and unregister it by disposing the returned
 * handle. A reactive list holds the directories and feeds a bound read-only view. Changes to the
 * TTL, the timeout or the directory count replace the pending timer, and each tick cleans a
 * snapshot of the directories. All subscriptions go into Anchors, so disposing the service stops
 * them.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using DynamicData;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    private readonly SourceList<DirectoryInfo> directoriesSource = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout ;

    public FolderCleanerService(
        IClock clock) 
    {
        // Keeps targetDirectories in step with the source list; the subscription is anchored so
        // the binding lives as long as the service.
        directoriesSource
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);
        
        // Merging the count change restarts the timer on every add or remove, and Switch drops the
        // previous timer. For example, with a 5-minute timeout, adding a directory 3 minutes in
        // starts a fresh 5-minute wait.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(directoriesSource.Connect().CountChanged().ToUnit())
            .Select(
                _ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Restarting timer (timeout: {CleanupTimeout}, ttl: {FileTimeToLive}) for {directoriesSource.Count} directories");
                    }

                    // A comparison with a null TimeSpan? is false, so an unset TTL or timeout
                    // disables cleanup. Never keeps the stream silent until the next change.
                    if (CleanupTimeout > TimeSpan.Zero && FileTimeToLive > TimeSpan.Zero && directoriesSource.Count > 0)
                    {
                        var cleanupTimeout = CleanupTimeout.Value;
                        return Observables.BlockingTimer(cleanupTimeout);
                    }

                    return Observable.Never<long>();
                })
            .Switch()
            .Subscribe(() => CleanupOldFiles(clock, FileTimeToLive ?? TimeSpan.MaxValue, directoriesSource.Items.ToArray()))
            .AddTo(Anchors);
    }

    private static void CleanupOldFiles(IClock clock, TimeSpan timeToLive, DirectoryInfo[] directories)
    {
        using var perfTimer = new BenchmarkTimer($"Folder cleanup, TTL: {timeToLive}", Log);

        try
        {
            // A zero or negative TTL would make every file look outdated, so the run stops here.
            if (timeToLive <= TimeSpan.Zero)
            {
                perfTimer.Step($"Invalid TTL, skipping cleanup: {timeToLive}");
                return;
            }
            
            perfTimer.Step($"Found directories: {timeToLive.TotalDays:F2}d, [{directories.DumpToString()}]");
            for (var directoryIdx = 0; directoryIdx < directories.Length; directoryIdx++)
            {
                var directory = directories[directoryIdx];
                perfTimer.Step($"Enumerating directory {directory} for old files");
                try
                {
                    // DirectoryInfo caches its state, so Refresh is needed for Exists to reflect
                    // the disk now rather than when the directory was registered.
                    directory.Refresh();
                    if (directory.Exists.IsFalse())
                    {
                        perfTimer.Step($"Directory {directory} doesn't exist, skipping");
                        continue;
                    }

                    // Walks subdirectories too. Materialising the list gives the total file count
                    // for the summary step.
                    var allCandidates = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var itemsToDelete = allCandidates.Where(x => FileIsOutdated(x, clock, timeToLive)).ToArray();
                    var totalBytes = 0L;
                    for (var fileIdx = 0; fileIdx < itemsToDelete.Length; fileIdx++)
                    {
                        var file = itemsToDelete[fileIdx];
                        // Each file has its own catch, so a locked or vanished file does not stop
                        // the rest of the directory.
                        try
                        {
                            var length = file.Length;
                            totalBytes += length;
                            file.Delete();
                            perfTimer.Step($"[{directory}] Deleted stale file {file.Name}, size: {length}");
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to cleanup file {file.Name}", e);
                            perfTimer.Step($"[{directory}] Failed to delete stale file {file.Name}, error: {e.Message}");
                        }
                    }
                    
                    perfTimer.Step($"[{directory}] Cleanup complete, {totalBytes}, outdated files: {itemsToDelete.Length}, out of {allCandidates.Length} total files, folder size not calculated");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to cleanup folder {directory}", e);
                    perfTimer.Step($"Failed to cleanup directory {directory}, error: {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Failed to cleanup folders", e);
            perfTimer.Step($"Failed to cleanup folders, error: {e.Message}");
        }
        finally
        {
            perfTimer.Step("Finished");
        }
    }

    private static bool FileIsOutdated(FileInfo file, IClock clock, TimeSpan timeToLive)
    {
        // Missing and read-only files are never treated as outdated, so read-only marks a file to
        // keep.
        if (!file.Exists || 
            file.IsReadOnly ||
            timeToLive <= TimeSpan.Zero)
        {
            return false;
        }
            
        // Age is measured from the last write. With a 7-day TTL, a file last written 8 days ago is
        // deleted and one written 6 days ago is kept.
        return clock.UtcNow - file.LastWriteTimeUtc > timeToLive;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set => this.RaiseAndSetIfChanged(ref fileTimeToLive, value);
    }

    public TimeSpan? CleanupTimeout
    {
        get => cleanupTimeout;
        set => this.RaiseAndSetIfChanged(ref cleanupTimeout, value);
    }

    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory to cleaner: {directory}, existing directories:\n{directoriesSource.Items.DumpToString()}");
        }
        
        directoriesSource.Add(directory);
        // Disposing the handle removes the directory, which also restarts the timer through the
        // count change.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory to cleaner: {directory}, existing directories:\n{directoriesSource.Items.DumpToString()}");
            }
            
            directoriesSource.Remove(directory);
        });
    }
}
