/*
 * Periodically deletes files older than an age limit from a set of registered directories. Callers
 * register a directory with AddDirectory and dispose the returned handle to unregister it; the
 * list feeds both the bound TargetDirectories collection and the timer pipeline. Any change to
 * FileTimeToLive, CleanupTimeout or the directory count rebuilds the timer, and Switch drops the
 * previous one, so only the latest settings drive cleanup. Each tick runs Drain on a snapshot of
 * the directories, which walks each tree recursively and deletes outdated files, logging failures
 * instead of throwing them.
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

    private readonly SourceList<DirectoryInfo> targetDirectories = new SourceList<DirectoryInfo>();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesObs;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // The empty Subscribe is what keeps the binding alive, because Bind only updates the
        // collection while the chain is subscribed; Anchors ends it when the service is disposed.
        targetDirectories
            .Connect()
            .Bind(out targetDirectoriesObs)
            .Subscribe()
            .AddTo(Anchors);

        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Timer was reset, {CleanupTimeout}, ttl = {FileTimeToLive}, target folders count = {targetDirectories.Count}");
                }
                // Lifted comparisons with null yield false, so a null or non-positive timeout or
                // lifetime, or an empty list, switches to Never and stops cleanup. For example,
                // CleanupTimeout = null gives null > Zero, which is false, so no timer runs until
                // a setting changes.
                if (!(CleanupTimeout > TimeSpan.Zero && FileTimeToLive > TimeSpan.Zero && targetDirectories.Count > 0))
                {
                    return Observable.Never<long>();
                }

                // The cast cannot fail here because the guard above has already proved
                // CleanupTimeout is positive and therefore non-null.
                return Observables.BlockingTimer((TimeSpan)CleanupTimeout, "Folder cleanup");
            })
            .Switch()
            .Subscribe(() => Drain(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesObs;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal values avoids raising a change notification, which would rebuild the
            // timer and restart its countdown for no reason.
            if (FileTimeToLive == value)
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
            if (CleanupTimeout == value)
            {
                return;
            }

            cleanupTimeout = value;
            RaisePropertyChanged(nameof(CleanupTimeout));
        }
    }


    private static void Drain(IClock clock, TimeSpan ttl, DirectoryInfo[] directories)
    {
        using var benchmark = new BenchmarkTimer($"Drain (time to live - {ttl})", Log);
        try
        {
            // Drain checks the lifetime itself as well, since it receives the value as a plain
            // argument.
            if (ttl <= TimeSpan.Zero)
            {
                benchmark.Step($"Invalid ttl {ttl}");
                return;
            }

            benchmark.Step($"Executing drain method, ttl = {ttl.TotalDays:F}d, target folders: {directories.DumpToString()}");

            foreach (var directory in directories)
            {
                benchmark.Step($"Enumerating {directory}");
                try
                {
                    // Refresh makes Exists reflect the disk now rather than a state cached by an
                    // earlier drain.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        benchmark.Step($"Directory {directory} doesn't exist");
                        continue;
                    }
                    // The full file list is materialized before anything is deleted, so deletions
                    // do not happen while the directory is still being enumerated.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToCheck = allFiles.Where(x => IsOutdatedFile(x, clock, ttl)).ToArray();
                    long freeSpace = 0;
                    for (var i = 0; i < filesToCheck.Length; i++)
                    {
                        var fileInfo = filesToCheck[i];
                        try
                        {
                            var size = fileInfo.Length;
                            benchmark.Step($"{directory} deleting file {fileInfo.Name}, size = {size}");
                            freeSpace += size;
                            fileInfo.Delete();
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to delete file {fileInfo.Name}", e);
                            benchmark.Step($"{directory} failed to delete {fileInfo.Name}, error: {e.Message}");
                        }
                    }
                    benchmark.Step($"{directory} completed, total {freeSpace} free space, {filesToCheck.Length} deleted, {allFiles.Length} total files checked");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to drain directory {directory}", e);
                    benchmark.Step($"{directory} error found: {e.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to clean up folder", ex);
            benchmark.Step($"Error found: {ex.Message}");
        }
        finally
        {
            benchmark.Step("Done");
        }
    }

    /// <summary>
    /// Disposing the returned handle removes the same DirectoryInfo instance that was added.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding {directory} to target folders:\n{targetDirectories.Items.DumpToString()}");
        }
        targetDirectories.Add(directory);

        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing {directory} from target folders:\n{targetDirectories.Items.DumpToString()}");
            }
            targetDirectories.Remove(directory);
        });
    }

    /// <summary>
    /// Missing and read-only files are never outdated. With ttl = 7 days, a file last written 10
    /// days ago gives 10d &gt; 7d and is deleted; one written exactly 7 days ago is kept because
    /// the comparison is strict.
    /// </summary>
    private static bool IsOutdatedFile(FileInfo file, IClock clock, TimeSpan ttl)
    {
        if (!file.Exists || file.IsReadOnly  || ttl <= TimeSpan.Zero)
        {
            return false;
        }

        var lastWriteTime = clock.UtcNow - file.LastWriteTimeUtc;
        return lastWriteTime > ttl;
    }
}
