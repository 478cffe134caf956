/*
 * Deletes files older than a time-to-live from a changing set of directories, on ticks of a timer.
 * Directories are kept in a SourceList mirrored into a read-only bound collection. AddDirectory
 * adds one and returns a handle whose disposal removes it. A reactive pipeline rebuilds the timer
 * whenever the TTL, the timeout or the directory count changes. Each tick scans a snapshot of the
 * directories recursively and deletes expired files, logging failures per file and per directory
 * and carrying on.
 */
using System;
using System.CommandLine;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;


namespace TordaLor.Services;

internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleaner).PrepareLogger();
    private readonly SourceList<DirectoryInfo> directories;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleaner(IClock clock)
    {
        directories = new SourceList<DirectoryInfo>();
        // The binding keeps targetDirectories in step with the source list; the subscription lives
        // until Anchors is disposed.
        directories.Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        // Any change to either property or to the directory count emits a unit, and Select builds
        // a fresh timer from the current values. Switch drops the previous timer, so only the
        // latest settings drive cleanups. For example, clearing the last directory swaps in Never,
        // and no further cleanups run.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(directories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Directory cleaner recreated cleanup task (CleanupTimeout={CleanupTimeout}, FileTimeToLive={FileTimeToLive}, Count={directories.Count})");
                }

                // Cleanup is scheduled only with a positive timeout, a positive TTL and at least
                // one directory; otherwise the pipeline waits on a source that never fires.
                if (CleanupTimeout is not {} cleanupTimeout ||
                    cleanupTimeout <= TimeSpan.Zero ||
                    FileTimeToLive is not > TimeSpan.Zero ||
                    directories.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(cleanupTimeout, "DirectoryCleaner");
            })
            .Switch()
            .Subscribe(() =>
            {
                // The directories are copied to an array so that adds or removals during a cleanup
                // do not change the list being walked.
                CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray());
            })
            .AddTo(Anchors);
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

    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding folder cleaner directory {directoryInfo}, original:({directories.Items.DumpToString()})");
        }
        directories.Add(directoryInfo);
        // The returned handle removes this DirectoryInfo when disposed, which shrinks the count
        // and may stop the timer.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing folder cleaner directory {directoryInfo}, original: ({directories.Items.DumpToString()})");
            }
            directories.Remove(directoryInfo);
        });
    }

    private static void CleanupDirectories(IClock clock, TimeSpan ttl, DirectoryInfo[] targetDirectories)
    {
        using var stopwatch = new BenchmarkTimer($"Directory cleaner (TTL={ttl})", Log);
        try
        {
            // This repeats the pipeline guard, because the TTL passed in may have changed after
            // the timer was built.
            if (ttl <= TimeSpan.Zero)
            {
                stopwatch.Step($"TTL {ttl} is <= 0, skipping directories cleanup");
                return;
            }
            stopwatch.Step($"Queried ttl {ttl.TotalDays} days, target dirs: {targetDirectories.DumpToString()}");
            for (var dirIdx = 0; dirIdx < targetDirectories.Length; dirIdx++)
            {
                var targetDirInfo = targetDirectories[dirIdx];
                stopwatch.Step($"Handling directory {targetDirInfo}");
                try
                {
                    // Refresh discards cached state so that Exists reflects the disk at the time
                    // of this run.
                    targetDirInfo.Refresh();
                    if (!targetDirInfo.Exists)
                    {
                        stopwatch.Step($"Directory {targetDirInfo} doesn't exist, skipping");
                        continue;
                    }

                    // The full file list is built before any deletion, so deleting does not
                    // disturb enumeration, and its length feeds the summary line.
                    var files = targetDirInfo.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToDelete = files.Where(file => IsFileExpired(file, clock, ttl)).ToArray();
                    
                    var bytesMoved = 0L;
                    for (var idx = 0; idx < filesToDelete.Length; idx++)
                    {
                        var fileInfo = filesToDelete[idx];
                        try
                        {
                            // The size is read before Delete, and bytesMoved grows only for files
                            // whose deletion succeeded.
                            var fileSize = fileInfo.Length;
                            fileInfo.Delete();
                            stopwatch.Step($"Directory {targetDirInfo} - deleting file {fileInfo.Name} of size {fileSize}");
                            bytesMoved += fileSize;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to reset file {fileInfo.Name}", ex);
                            stopwatch.Step($"Directory {targetDirInfo} - failed to delete file '{fileInfo.Name}': {ex.Message}");
                        }
                    }
                    stopwatch.Step($"Directory {targetDirInfo} - deleted files of total size {bytesMoved}, deleted {filesToDelete.Length} of {files.Length} files");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to process directory {targetDirInfo}", ex);
                    stopwatch.Step($"Directory {targetDirInfo} - failed to process: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            // Failures outside the per-directory handler end the run. The finally step is logged
            // on every path before the timer is disposed.
            Log.Warn("Failed to cleanup directory", ex);
            stopwatch.Step($"Directory cleanup failed: {ex.Message}");
        }
        finally
        {
            stopwatch.Step("All directories are processed");
        }
    }

    private static bool IsFileExpired(FileInfo fileInfo, IClock clock, TimeSpan ttl)
    {
        // Read-only or vanished files are never treated as expired.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || ttl <= TimeSpan.Zero)
        {
            return false;
        }
        // The comparison is strict. With a TTL of 7 days, a file last written 8 days ago is
        // expired, while one written exactly 7 days ago is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > ttl;
    }
}
