/*
 * Deletes files older than a time-to-live from a set of registered directories, on a repeating
 * schedule. Callers register folders through AddDirectory and get back a handle that unregisters
 * them, and the list is mirrored into TargetDirectories. A change to FileTimeToLive, to
 * CleanupTimeout or to the number of directories rebuilds the schedule. When it is active, each
 * timer tick walks every registered directory recursively and deletes writable files whose last
 * write is older than the TTL, logging each step. A failure on one file or directory is logged and
 * skipped, so the rest of the pass still runs.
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
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private readonly SourceList<DirectoryInfo> directories = new();

    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Mirrors the source list into the read-only collection; the subscription lives in
        // Anchors, so it ends when the service is disposed.
        directories.Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        // WhenAnyValue emits the current values on subscription, so the schedule is first
        // evaluated during construction, not only after the first change.
        Observable.Merge(
                this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout).ToUnit(),
                directories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(
                        $"Timeout: {CleanupTimeout}, FileTimeout: {FileTimeToLive}, {nameof(directories)} count: {directories.Count}, force manual refresh");
                }

                // Cleanup needs both spans positive and at least one directory; for example, a
                // CleanupTimeout of one hour with a null FileTimeToLive yields no timer.
                if (CleanupTimeout is not { } timeout || timeout <= TimeSpan.Zero ||
                    FileTimeToLive is not { } fileTtl || fileTtl <= TimeSpan.Zero ||
                    directories.Count <= 0)
                {
                    // Returning Never lets Switch drop the previous timer, so clearing a setting
                    // or removing the last directory stops further passes.
                    return Observable.Never<long>();
                }

                // Switch keeps only the latest timer alive, so changing the timeout restarts the
                // timer rather than adding a second one.
                return Observables.BlockingTimer(timeout, nameof(FolderCleanerService));
            })
            .Switch()
            .Subscribe(_ =>
            {
                static void TryCleanupDirectories(IClock clock, TimeSpan timeSpan, DirectoryInfo[] directoryInfos)
                {
                    using var timer = new BenchmarkTimer($"Cleaning up directories [TTL: {timeSpan}]", Log);
                    try
                    {
                        // The TTL is checked again here because the helper receives it as a plain
                        // argument.
                        if (timeSpan <= TimeSpan.Zero)
                        {
                            timer.Step($"Aborting cleanup due to wrong TTL: {timeSpan}");
                            return;
                        }

                        timer.Step(
                            $"Running cleanup process for directories in a periodic mode, using deletion TTL: {timeSpan.TotalDays:0.##} days, dirs: {directoryInfos.DumpToString()}");

                        foreach (var directoryInfo in directoryInfos)
                        {
                            timer.Step($"Starting to clean up [{directoryInfo}]");
                            try
                            {
                                // Refresh re-reads the directory state, because DirectoryInfo can
                                // hold cached data and the folder may have been deleted since
                                // registration.
                                directoryInfo.Refresh();

                                if (!directoryInfo.Exists)
                                {
                                    timer.Step($"Skipping cleanup for [{directoryInfo}] - directory doesn't not exist");
                                    continue;
                                }

                                // The full file list is materialized before any deletion, so the
                                // directory is not modified while it is still being enumerated.
                                var allFiles = directoryInfo
                                    .EnumerateFiles("*", SearchOption.AllDirectories)
                                    .ToArray();
                                var filesToDelete = allFiles
                                    .Where(x => ShouldDeleteFile(x, clock, timeSpan))
                                    .ToArray();

                                var deleteSizeTotal = 0L;
                                for (var i = 0; i < filesToDelete.Length; i++)
                                {
                                    var filesToDeleteItem = filesToDelete[i];
                                    try
                                    {
                                        // The size is read before Delete so the logged and summed
                                        // byte count describes the file as it existed.
                                        var fileSize = filesToDeleteItem.Length;
                                        filesToDeleteItem.Delete();
                                        timer.Step(
                                            $"Deleted [{directoryInfo}\\{filesToDeleteItem.Name}] {fileSize} bytes");
                                        deleteSizeTotal += fileSize;
                                    }
                                    catch (Exception e)
                                    {
                                        Log.Warn("Failed to delete " + filesToDeleteItem.Name, e);
                                        timer.Step(
                                            $"Failed to cleanup [{directoryInfo}\\{filesToDeleteItem.Name}] - {e.Message}");
                                        // A failed file only skips that file; the remaining
                                        // candidates in the same directory are still processed.
                                        continue;
                                    }
                                }

                                timer.Step(
                                    $"Cleanup for [{directoryInfo}] ended - deleted size {deleteSizeTotal}, deleted files {filesToDelete.Length}, all files: {allFiles.Length}");
                            }
                            catch (Exception e)
                            {
                                Log.Warn($"Failed to cleanup directory [{directoryInfo}]", e);
                                timer.Step($"Cleanup for [{directoryInfo}] aborted - failed {e.Message}");
                                // An error in one directory, such as an access failure during
                                // enumeration, moves on to the next directory.
                                continue;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Warn("Failed to clean up directories", e);
                        timer.Step("Cleanup aborted - global failure: " + e.Message);
                    }
                    finally
                    {
                        timer.Step("Done directory cleanup");
                    }
                }

                // The directory list is copied at tick time, so additions or removals during a
                // pass affect only the next pass.
                TryCleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray());
            })
            .AddTo(Anchors);


        static bool ShouldDeleteFile(FileInfo fileInfo, IClock clock, TimeSpan ttl)
        {
            // Missing or read-only files are never deleted, and a non-positive TTL deletes
            // nothing.
            if (fileInfo is not { Exists: true, IsReadOnly: false } || ttl <= TimeSpan.Zero)
            {
                return false;
            }

            // Age is measured against the file's last write time, and equal age is kept; for
            // example, with a 7-day TTL a file written 8 days ago is deleted and one written 6
            // days ago is kept.
            return clock.UtcNow - fileInfo.LastWriteTimeUtc > ttl;
        }
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // An equal value returns without raising a change, so the schedule is not rebuilt and
            // the timer is not restarted.
            if (Equals(FileTimeToLive, value))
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
            if (Equals(CleanupTimeout, value))
            {
                return;
            }

            cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{directory}] adding directory to list of monitored folders: {directories.Items.DumpToString()}");
        }

        // Adding the same directory twice stores two entries, and each returned handle removes one
        // of them.
        directories.Add(directory);
        return Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{directory}] removing directory from list of monitored folders: {directories.Items.DumpToString()}");
                }

                // Disposing the handle changes the directory count, which re-evaluates the
                // schedule and stops the timer once no directories remain.
                directories.Remove(directory);
            });
    }
}
