/*
 * Deletes files older than a time-to-live from a set of registered directories on a repeating
 * schedule. Changes to FileTimeToLive, CleanupTimeout or the number of directories each produce a
 * trigger. WaitForNextIteration turns that trigger into either a timer or a silent sequence, and
 * Switch drops the previous one so only the latest settings drive cleanup. Each timer emission
 * runs PerformCleanup on an array copied from the current directories. AddDirectory returns a
 * handle that unregisters the directory, and subscriptions are tied to Anchors.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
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
    private readonly SourceList<DirectoryInfo> targetDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> readonlyTargetDirectories;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // CountChanged reacts to adds and removes, so registering a directory can start or stop
        // the timer without any property change.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(WaitForNextIteration)
            .Switch()
            .Subscribe(() => PerformCleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
            .AddTo(Anchors);
        
        // Bind assigns readonlyTargetDirectories during this subscription, which keeps the
        // read-only view in step with the source list.
        targetDirectories
            .Connect()
            .Bind(out readonlyTargetDirectories)
            .Subscribe()
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => readonlyTargetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Returning early on an equal value raises no PropertyChanged, so the timer pipeline
            // isn't restarted for a no-op assignment.
            if (Nullable.Equals(FileTimeToLive, value))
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
            if (Nullable.Equals(CleanupTimeout, value))
            {
                return;
            }
            cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The returned handle removes this same instance when disposed. Callers must keep it for as
    /// long as the folder should stay under cleanup.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding folder {directoryInfo} for cleanup\n{targetDirectories.Items.DumpToString()}");
        }
        targetDirectories.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing folder {directoryInfo} from cleanup\n{targetDirectories.Items.DumpToString()}");
            }
            targetDirectories.Remove(directoryInfo);
        });
    }
    
    private IObservable<long> WaitForNextIteration(Unit unit)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Current timeout: {CleanupTimeout}, TTL: {FileTimeToLive}, targetDirectories.Length: {targetDirectories.Count}");
        }
        // For example, a timeout of 10 minutes, a TTL of 7 days and one directory yield a
        // 10-minute timer. A null or non-positive value on either setting, or an empty list,
        // yields Never, which pauses cleanup until the next trigger.
        if (CleanupTimeout is not {} cleanupTimeout ||
            cleanupTimeout <= TimeSpan.Zero ||
            FileTimeToLive is not {} ttl ||
            ttl <= TimeSpan.Zero ||
            targetDirectories.Count <= 0)
        {
            return Observable.Never<long>();
        }
        return Observables.BlockingTimer(cleanupTimeout, nameof(PerformCleanup));
    }

    private static void PerformCleanup(IClock clock, TimeSpan fileTtl, DirectoryInfo[] targetDirectories)
    {
        // The using disposes the benchmark timer after the finally step, so every path logs
        // through it.
        using var timer = new BenchmarkTimer($"Cleanup, TTL: {fileTtl}", Log, nameof(PerformCleanup));
        try
        {
            if (fileTtl <= TimeSpan.Zero)
            {
                timer.Step($"Skipping cleanup (TTL: {fileTtl})");
                return;
            }
            timer.Step($"TTL: {fileTtl.TotalDays:F} days, cleaning up {targetDirectories.DumpToString()}");
            for (var i = 0; i < targetDirectories.Length; i++)
            {
                var directoryInfo = targetDirectories[i];
                timer.Step($"Cleaning up {directoryInfo}");
                try
                {
                    // Refresh reloads the cached Exists state, since the DirectoryInfo may have
                    // been created long before this pass.
                    directoryInfo.Refresh();
                    if (!directoryInfo.Exists)
                    {
                        timer.Step($"Directory {directoryInfo} does not exist");
                        continue;
                    }
                    // The enumeration is recursive and fully materialized before any deletion. If
                    // it throws, the directory-level catch logs the error and the loop moves on to
                    // the next directory.
                    var directoryFiles = directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var cleanupFiles = directoryFiles.Where(x => IsFileToBeDeleted(x, clock, fileTtl)).ToArray();
                    long deletedTotalLength = 0;
                    for (var index = 0; index < cleanupFiles.Length; index++)
                    {
                        var fileInfo = cleanupFiles[index];
                        try
                        {
                            // The size is read before Delete and is added to the total only after
                            // Delete succeeds. A failing file is logged and skipped without
                            // stopping the loop.
                            var fileSize = fileInfo.Length;
                            fileInfo.Delete();
                            deletedTotalLength += fileSize;
                            timer.Step($"[{directoryInfo}] Deleted file {fileInfo.Name}, size: {fileSize}");
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to perform cleanup on file {fileInfo.Name}", ex);
                            timer.Step($"[{directoryInfo}] Failed to perform cleanup on file {fileInfo.Name}: {ex.Message}");
                        }
                    }
                    timer.Step($"Deleted files for directory {directoryInfo}: {deletedTotalLength} bytes, files deleted: {cleanupFiles.Length}/{directoryFiles.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to perform cleanup on directory {directoryInfo}", ex);
                    timer.Step($"Failed to perform cleanup on directory {directoryInfo}: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn($"Error occured during cleanup", ex);
            timer.Step($"Error occured during cleanup: " + ex.Message);
        }
        finally
        {
            timer.Step("Cleanup finished");
        }
    }
    
    /// <summary>
    /// Missing and read-only files are never chosen. With a TTL of 7 days, a file last written
    /// exactly 7 days before UtcNow is kept, because the comparison is strictly greater.
    /// </summary>
    private static bool IsFileToBeDeleted(FileInfo fileInfo, IClock clock, TimeSpan ttl)
    {
        if (!fileInfo.Exists ||
            fileInfo.IsReadOnly ||
            ttl <= TimeSpan.Zero)
        {
            return false;
        }

        return (clock.UtcNow - fileInfo.LastWriteTimeUtc) > ttl;
    }
}
