/*
 * Periodically deletes files, in a set of registered directories and all their subdirectories,
 * whose last write time is older than a configured time-to-live. The constructor merges changes to
 * either setting and to the directory count into one signal. Each signal picks either a timer from
 * Observables.BlockingTimer or, when a setting is missing or not positive or no directories are
 * registered, an observable that never fires. Each tick copies the directory list and runs
 * DoCleanup, which records its progress on a BenchmarkTimer and logs and absorbs failures per
 * file, per directory and for the whole run.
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
    /// <summary>
    /// Source of truth for the watched directories: TargetDirectories reads it through a binding,
    /// and the cleanup pipeline copies it on each tick.
    /// </summary>
    private readonly SourceList<DirectoryInfo> DIrectoryInfoSourceList = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> directoryInfoReadOnly;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // The binding keeps the read-only collection in step with the source list. Adding it to
        // Anchors ends the subscription when the service is disposed.
        DIrectoryInfoSourceList
            .Connect()
            .Bind(out var directoryInfoReadOnlyTemp)
            .Subscribe()
            .AddTo(Anchors);

        directoryInfoReadOnly = directoryInfoReadOnlyTemp;

        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(
                DIrectoryInfoSourceList.Connect().CountChanged().ToUnit()
            )
            .Select(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Measuring input signals: {nameof(CleanupTimeout)}: {CleanupTimeout}, {nameof(FileTimeToLive)}: {FileTimeToLive}, folders count: {DIrectoryInfoSourceList.Count}");
                }

                // Lifted comparisons on a null TimeSpan? yield false, so an unset setting also
                // lands here. For example, CleanupTimeout null gives null > Zero false, and the
                // pipeline waits forever.
                if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || DIrectoryInfoSourceList.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(CleanupTimeout.Value, "FolderCleanerWorker");
            })
            .Switch()
            .Subscribe(_ =>
            {
                // ToArray copies the list, so adding or removing a directory during a run does not
                // change the loop. If FileTimeToLive is null, MaxValue is passed: no file age can
                // exceed it, so nothing is deleted.
                DoCleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, DIrectoryInfoSourceList.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    private static void DoCleanup(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"FolderCleanerService task, fileTTL: {fileTimeToLive}", Log);
        try
        {
            // Rejects a zero or negative TTL, because every file would otherwise look expired.
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                timer.Step($"Invalid TTL value: {fileTimeToLive}");
                return;
            }

            timer.Step($"fileTTL: {fileTimeToLive.TotalDays} (days), dirs: \r\n{directories.DumpToString()}");
            for (var index = 0; index < directories.Length; index++)
            {
                var directoryInfo = directories[index];
                timer.Step($"Processing {directoryInfo}");
                try
                {
                    directoryInfo.Refresh();
                    if (!directoryInfo.Exists)
                    {
                        timer.Step($"Directory doesn't exist: {directoryInfo}");
                        continue;
                    }

                    // Materializing the files gives the total count for the summary and completes
                    // the listing before any deletion.
                    var allFiles = directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToDelete = allFiles
                        .Where(x => IsFileRequiresCleanup(x, clock, fileTimeToLive))
                        .ToArray();

                    var removedSize = 0L;
                    for (var i = 0; i < filesToDelete.Length; i++)
                    {
                        var fileInfo = filesToDelete[i];
                        try
                        {
                            // The length is read before Delete and added only after Delete
                            // returns, so removedSize counts only files that were actually
                            // removed.
                            var fileLength = fileInfo.Length;
                            fileInfo.Delete();
                            removedSize += fileLength;
                            timer.Step($"Deleted from {directoryInfo}: {fileInfo.Name} (Size: {fileLength})");
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to delete expired file {fileInfo.Name}", e);
                            timer.Step($"Failed to delete from {directoryInfo}: {fileInfo.Name} (message: {e.Message})");
                        }
                    }

                    timer.Step($"Deleted size from {directoryInfo}: {removedSize}, files removed: {filesToDelete.Length} out of {allFiles.Length} total");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to process dir {directoryInfo}", e);
                    timer.Step($"Failed to process dir {directoryInfo}: (message: {e.Message})");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn($"Error while doing cleanup", e);
            timer.Step($"Error while doing cleanup: {e.Message}");
        }
        finally
        {
            // The final step runs on every exit path, including the early return for an invalid
            // TTL.
            timer.Step();
        }
    }

    private static bool IsFileRequiresCleanup(FileInfo fileInfo, IClock clock, TimeSpan fileTimeToLive)
    {
        // Missing and read-only files are never selected, and a non-positive TTL selects nothing.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        // For example, with a 7-day TTL, a file last written 8 days ago gives 8 > 7 and is
        // deleted. One written exactly 7 days ago is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > fileTimeToLive;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => directoryInfoReadOnly;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Equal values, including both null, raise no change notification, so the cleanup
            // timer is not restarted.
            if (fileTimeToLive.Equals(value))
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
            if (cleanupTimeout.Equals(value))
            {
                return;
            }

            cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    ///  Is automatically removed on dispose
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory {directoryInfo}, folders: \r\n{DIrectoryInfoSourceList.Items.DumpToString()}");
        }

        // Each add changes the list count, which restarts the cleanup timer. Disposing the
        // returned handle removes this entry, which also restarts it.
        DIrectoryInfoSourceList.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory {directoryInfo}, folders: \r\n{DIrectoryInfoSourceList.Items.DumpToString()}");
            }

            DIrectoryInfoSourceList.Remove(directoryInfo);
        });
    }
}
