/*
 * Periodically deletes files older than a configured age from a set of registered directories.
 * Directories live in a SourceList, exposed as a bound read-only collection; AddDirectory
 * registers one and returns a handle that unregisters it on disposal. The constructor reacts to
 * changes of FileTimeToLive, CleanupTimeout and the directory count by building a fresh timer from
 * CleanupTimeout that replaces the previous one. A timer exists only while both spans are positive
 * and at least one directory is registered. Each tick snapshots the directory list and runs
 * CleanupFolder, which walks every file recursively and deletes writable files whose last write is
 * older than the TTL.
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
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    private readonly SourceList<DirectoryInfo> targetDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesStatic;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Bind keeps targetDirectoriesStatic in step with the source list, and the subscription is
        // added to Anchors so it ends when the service is disposed.
        this.targetDirectories
            .Connect()
            .Bind(out var targetDirectoriesStatic)
            .Subscribe()
            .AddTo(Anchors);
        this.targetDirectoriesStatic = targetDirectoriesStatic;

        // Switch drops the timer of the previous configuration whenever any input changes, so only
        // the latest settings ever drive a cleanup.
        Observable.Merge(
                this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout).ToUnit(),
                this.targetDirectories.Connect().CountChanged().ToUnit())
            .Select(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Folder cleanup configuration changed (timeout: {CleanupTimeout}, file ttl: {FileTimeToLive}, targetDirectories: {targetDirectories.Count})");
                }


                // A comparison with a null TimeSpan? is false, so a null, zero or negative value
                // lands here, as does an empty list; e.g. timeout 1h with TTL null gives no timer.
                if (!(CleanupTimeout > TimeSpan.Zero && FileTimeToLive > TimeSpan.Zero) ||
                    targetDirectories.Count <= 0)
                {
                    // Never emits nothing, so after Switch no cleanup runs until the configuration
                    // changes again.
                    return Observable.Never<long>();
                }
                return Observables.BlockingTimer(CleanupTimeout!.Value);
            })
            .Switch()
            .Subscribe(() =>
            {
                // ToArray takes a snapshot, so directories added or removed while a cleanup runs
                // do not alter the loop over them.
                CleanupFolder(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesStatic;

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

    public IDisposable AddDirectory(DirectoryInfo target)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory {target} (before: {targetDirectories.Items.DumpToString()})");
        }
        targetDirectories.Add(target);

        // The closure holds this exact DirectoryInfo instance, so disposing the handle removes
        // what was added.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug( $"Removing directory {target} (before: {targetDirectories.Items.DumpToString()})");
            }
            targetDirectories.Remove(target);
        });
    }

    private static void CleanupFolder(IClock clock, TimeSpan ttl, DirectoryInfo[] targetDirectories)
    {
        using var benchmark = new BenchmarkTimer($"Cleanup folders {ttl}", Log);
        try
        {
            // Guards direct callers; the constructor path already filters out non-positive TTLs.
            if (ttl <= TimeSpan.Zero)
            {
                benchmark.Step($"Invalid ttl value: {ttl}, can't continue");
                return;
            }
            benchmark.Step($"Ttl: {ttl.TotalDays:F}, folders to process: {targetDirectories.DumpToString()}");
            foreach (var directory in targetDirectories)
            {
                benchmark.Step($"Working with base dir {directory}");
                try
                {
                    // Refresh discards cached state so Exists reflects the disk now, not when the
                    // DirectoryInfo was first queried.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        benchmark.Step($"Base dir {directory} doesn't exist anymore");
                        continue;
                    }
                    // The whole recursive listing is materialized before any deletion, so deleting
                    // does not disturb the enumeration.
                    var filesInDir = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToDelete = filesInDir.Where(x => IsFileExceededTtl(x, clock, ttl)).ToArray();
                    long totalBytesDeleted = 0;
                    for (var index = 0; index < filesToDelete.Length; index++)
                    {
                        var file = filesToDelete[index];
                        // Each file has its own try, so one locked or vanished file is logged and
                        // the loop moves on; only successful deletions add to totalBytesDeleted.
                        try
                        {
                            // Length is read before Delete, since it cannot be read from a deleted
                            // file.
                            var fileLength = file.Length;
                            benchmark.Step($"Deleting file {directory}/{file.Name} ({fileLength} bytes)");
                            file.Delete();
                            totalBytesDeleted += fileLength;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn("Failed to cleanup file: " + file.Name, ex);
                            benchmark.Step($"Failed to delete {directory}/{file.Name}: {ex.Message}");
                        }
                    }
                    benchmark.Step($"Directory {directory} cleanup completed, {totalBytesDeleted} bytes deleted, {filesToDelete.Length} deleted, files left in dir: {filesInDir.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to work with directory {directory}", ex);
                    benchmark.Step($"Failed to work with directory {directory}: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to cleanup folders", ex);
            benchmark.Step("Failed to cleanup folders" + ex.Message);
        }
        finally
        {
            benchmark.Step("Clenup completed");
        }
    }        
    
    private static bool IsFileExceededTtl(FileInfo file, IClock clock, TimeSpan ttl)
    {
        // Missing or read-only files are never selected for deletion, whatever their age.
        if (!file.Exists || file.IsReadOnly || TimeSpan.Zero >= ttl)
        {
            return false;
        }
        
        // With UtcNow 10:00, last write 07:00 and a TTL of 2h, age is 3h and the file is deleted;
        // an age exactly equal to the TTL keeps it.
        var fileAge = clock.UtcNow - file.LastWriteTimeUtc;
        return fileAge > ttl;
    }
}
