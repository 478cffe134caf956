/*
 * Periodically deletes files whose last write time is older than a set age from registered
 * directories and all their subdirectories. A change to either timing property or to the directory
 * count rebuilds the schedule. A timer built from the cleanup interval runs only while both values
 * are positive and at least one directory is registered; otherwise the pipeline waits
 * indefinitely. Each tick snapshots the directory list and hands it, with the clock, to the static
 * cleanup routine, which checks every file's age before deleting it. Callers add directories and
 * remove them by disposing the returned handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using TypeExtensions = TordaLor.Scaffolding.TypeExtensions;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private readonly SourceList<DirectoryInfo> directoriesToClean = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    
    public FolderCleanerService(IClock clock)
    {
        // Binds the source list into the read-only collection exposed as TargetDirectories, and
        // keeps the subscription in Anchors so it lives as long as the service.
        directoriesToClean.Connect()
            .Bind(out var targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        this.targetDirectories = targetDirectories;

        // Every emission re-evaluates the settings, and Switch drops the previous timer so only
        // the latest schedule fires. For example, setting CleanupTimeout to zero replaces a
        // running timer with Never, which halts cleanups.
        this.WhenAnyValue(x => x.FileTimeToLive, x=> x.CleanupTimeout)
            .ToUnit()
            .Merge(directoriesToClean.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"CleanupTimeout: {CleanupTimeout}, FileTimeToLive: {FileTimeToLive}, DirectoriesCount: {directoriesToClean.Count}");
                }

                if (CleanupTimeout is not {} cleanupTimeout || cleanupTimeout <= TimeSpan.Zero)
                {
                    return Observable.Never<long>();
                }

                if (FileTimeToLive is not {} fileTimeToLive || fileTimeToLive <= TimeSpan.Zero || directoriesToClean.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(cleanupTimeout, $"{nameof(FolderCleanerService)}.{nameof(CleanupTimeout)}");
            })
            .Switch()
            .Subscribe(() =>
            {
                // Items is copied to an array so the loop works on a snapshot while directories
                // are added or removed. If FileTimeToLive is null at tick time, the MaxValue
                // fallback means no file's age can exceed it.
                Cleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, directoriesToClean.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    private static void Cleanup(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] targetDirectories)
    {
        // Each level has its own catch. A failing file is logged and skipped, a failing directory
        // moves on to the next one, and the outer catch covers anything else. "Done" is stepped in
        // finally either way.
        using var benchmark = new BenchmarkTimer($"Cleaning up {targetDirectories.Length} directories, fileTimeToLive: {fileTimeToLive}", Log);
        try
        {
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                benchmark.Step($"Specified time to live for files is {fileTimeToLive}, cleanup is disabled");
                return;
            }
            
            benchmark.Step($"Will remove files with LastWriteTimeUtc older than {fileTimeToLive.TotalDays:F} days ago from:\n{targetDirectories.DumpToString()}");

            foreach (var directory in targetDirectories)
            {
                benchmark.Step($"REFRESH Processing directory {directory}");
                try
                {
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        benchmark.Step($"REFRESH Directory {directory} does not exist");
                        continue;
                    }

                    // Enumerates recursively and materialises the full list so the summary can
                    // report removed against total counts. Only files are deleted, so emptied
                    // subdirectories remain.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToRemove = allFiles.Where(x => ShouldBeDeleted(x, clock, fileTimeToLive)).ToArray();
                    long cleanedUp = 0;
                    for (var index = 0; index < filesToRemove.Length; index++)
                    {
                        var info = filesToRemove[index];
                        try
                        {
                            var fileLength = info.Length;
                            benchmark.Step($"REFRESH {directory} Cleaning up file: {info.Name} with length {fileLength} ");
                            // Adds the size read just above to the per-directory byte total
                            // reported after the loop.
                            cleanedUp += fileLength;
                            info.Delete();
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Could not delete file {info.Name}", ex);
                            benchmark.Step($"REFRESH {directory} Could not delete file {info.Name}, exception: {ex.Message}");
                        }
                    }

                    benchmark.Step($"REFRESH {directory} Removed {cleanedUp} bytes, cleanup file count: {filesToRemove.Length}/{allFiles.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Unexpected error in {directory}", ex);
                    benchmark.Step($"REFRESH {directory} Unexpected error: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn($"Unexpected failure on cleanup", ex);
            benchmark.Step("Error: " + ex.Message);
        }
        finally
        {
            benchmark.Step("Done");
        }
    }

    /// <summary>
    /// Missing files, read-only files and non-positive limits are never deleted. With a 7-day
    /// limit, a file last written 8 days before clock.UtcNow gives 8 &gt; 7 and is deleted, while
    /// one written exactly 7 days ago is kept because the comparison is strict.
    /// </summary>
    private static bool ShouldBeDeleted(FileInfo file, IClock clock, TimeSpan timeToLive)
    {
        if(!file.Exists || file.IsReadOnly || timeToLive <= TimeSpan.Zero) {
            return false;
        }

        return (clock.UtcNow - file.LastWriteTimeUtc) > timeToLive;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set => RaiseAndSetIfChanged(ref fileTimeToLive, value);
    }
    
    public TimeSpan? CleanupTimeout
    {
        get => cleanupTimeout;
        set => RaiseAndSetIfChanged(ref cleanupTimeout, value);
    }

    /// <summary>
    /// Adding the same directory twice keeps two entries. Each returned handle removes one entry
    /// when disposed, and the resulting count change rebuilds the timer schedule.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Watching directory: {directory}\nCurrent directory state: {directoriesToClean.Items.DumpToString()}");
        }
        directoriesToClean.Add(directory);

        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory: {directory}, Directory state: {directoriesToClean.Items.DumpToString()}");
            }
            directoriesToClean.Remove(directory);
        });
    }
}
