/*
 * Periodically deletes old files from a set of registered directories. Directories are added
 * through AddDirectory, whose returned handle removes them again, and the list is mirrored into a
 * read-only bound collection. Any change to the time-to-live, the cleanup interval or the
 * directory count rebuilds the timer, and Switch drops the previous one, so only the latest
 * settings drive it. Each tick passes a snapshot of the directories to CleanupFiles, which
 * recursively deletes writable files last written longer ago than the time-to-live and logs each
 * step.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Logger = typeof(FolderCleanerService).PrepareLogger();

    private readonly SourceList<DirectoryInfo> targetDirectories = new SourceList<DirectoryInfo>();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesExposed;

    public FolderCleanerService(IClock clock)
    {
        // The bound collection and both subscriptions are held in Anchors, so disposing the
        // service stops binding and cleanup.
        targetDirectories.Connect()
            .Bind(out var exposed)
            .Subscribe()
            .AddTo(Anchors);

        // Every change of either property or of the directory count emits a unit that triggers a
        // rebuild of the timer.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.Debug($"CleanupTimeout({CleanupTimeout}), FileTimeToLive({FileTimeToLive}), targetDirectories({targetDirectories.Count})");
                }
                var cleanupTimeout = CleanupTimeout;
                // For example, a null or zero CleanupTimeout yields Never, which replaces the
                // running timer and halts cleanup until a valid setting returns.
                if (cleanupTimeout is not {Ticks: > 0} || FileTimeToLive is not {Ticks: > 0} || targetDirectories.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(cleanupTimeout.Value, "CleanupTimeout");
            })
            .Switch()
            .Subscribe(_ => CleanupFiles(clock, FileTimeToLive.GetValueOrDefault(TimeSpan.MaxValue), targetDirectories.Items.ToArray()))
            .AddTo(Anchors);

        this.targetDirectoriesExposed = exposed;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesExposed;

    [Reactive] public TimeSpan? FileTimeToLive { get; set; }

    [Reactive] public TimeSpan? CleanupTimeout { get; set; }

    /// <summary>
    /// Each call adds one entry, so adding the same directory twice needs both handles disposed to
    /// remove it fully.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo value)
    {
        if (Logger.IsDebugEnabled)
        {
            Logger.Debug($"Adding directory {value}, collection: {targetDirectories.Items.DumpToString()}");
        }

        targetDirectories.Add(value);
        return Disposable.Create(() =>
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug($"Removing directory {value}, collection: {targetDirectories.Items.DumpToString()}");
            }

            targetDirectories.Remove(value);
        });
    }

    /// <summary>
    /// A file qualifies only if its age is strictly greater than the time-to-live. With 7 days, a
    /// file last written 8 days ago is deleted and one written exactly 7 days ago is kept.
    /// </summary>
    private static bool NeedsDeletion(FileInfo file, IClock clock, TimeSpan timeToLive)
    {
        if (!file.Exists || file.IsReadOnly || timeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        return clock.UtcNow - file.LastWriteTimeUtc > timeToLive;
    }

    private static void CleanupFiles(IClock clock, TimeSpan timeToLive, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Wiping out directories. File TTL: {timeToLive}", Logger);
        try
        {
            // A non-positive time-to-live makes the whole pass a logged no-op.
            if (timeToLive <= TimeSpan.Zero)
            {
                timer.Step($"Skip wipe out, invalid file TTL(expect positive number): {timeToLive}");
                return;
            }
            timer.Step($"File TTL: {timeToLive.TotalDays} days. Folders {directories.DumpToString()}");
            foreach (var directory in directories)
            {
                timer.Step($"Wiping folder {directory}");
                try
                {
                    // Refreshing makes Exists reflect the disk now rather than cached state from
                    // an earlier pass.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        timer.Step($"Folder {directory} does not exist");
                        continue;
                    }
                    
                    // The file list is materialized before any deletion, so deleting does not
                    // disturb the enumeration, and the total count is reported later.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesForDeletion = allFiles.Where(x => NeedsDeletion(x, clock, timeToLive)).ToArray();

                    long deletedBytes = 0;
                    for (var index = 0; index < filesForDeletion.Length; index++)
                    {
                        var file = filesForDeletion[index];
                        try
                        {
                            // Length is read before Delete because the file is gone afterwards,
                            // and it is added to the total only after a successful delete.
                            var fileLength = file.Length;
                            file.Delete();
                            deletedBytes += fileLength;
                            timer.Step($"[{directory}] Deleted file [{file.Name}] ({fileLength} bytes)");
                        }
                        catch (Exception e)
                        {
                            // A failure on one file is logged, and the loop moves on to the
                            // remaining files.
                            Logger.Warn("Failed to delete file: " + file.Name, e);
                            timer.Step($"[{directory} Failed to delete file: [{file.Name}] - {e.Message}");
                        }
                    }
                    
                    // The files figure counts candidates, including any whose deletion failed,
                    // over all files found.
                    timer.Step($"[{directory}] Folder cleanup completed, freed space: {deletedBytes:D} bytes, files: {filesForDeletion.Length}/{allFiles.Length}");
                }
                catch (Exception e)
                {
                    // A failure for one directory, such as during enumeration, skips only that
                    // directory.
                    Logger.Warn($"Failed to wipe out {directory}", e);
                    timer.Step($"Failed to wipe out {directory} - {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Logger.Warn($"Cleanup failed", e);
            timer.Step($"Cleanup failed: {e.Message}");
        }
        finally
        {
            // This step runs even after the early return for an invalid time-to-live.
            timer.Step($"Cleanup completed");
        }
    }
}
