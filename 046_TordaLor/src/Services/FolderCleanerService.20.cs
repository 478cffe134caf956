/*
 * Deletes files whose last write time is older than a configurable time-to-live from a changing
 * set of directories, on a repeating schedule. Changes to the two timeouts or to the number of
 * registered directories rebuild the schedule. Each timer tick runs a static cleanup pass over a
 * snapshot of the directory list. Callers register directories through disposable handles that
 * remove them again.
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
    /// Mutable source of registered directories; several directories can be registered, and the
    /// same one can be added more than once.
    /// </summary>
    private readonly SourceList<DirectoryInfo> targetDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> TargetDirectoriesInternal;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Mirrors the source list into the read-only collection exposed as TargetDirectories; the
        // subscription is registered in Anchors.
        targetDirectories
            .Connect()
            .Bind(out TargetDirectoriesInternal)
            .Subscribe()
            .AddTo(Anchors);

        // Any change to either timeout or to the directory count produces a new schedule, and
        // Switch drops the previous timer. Example: if CleanupTimeout becomes null, the lifted
        // comparison with TimeSpan.Zero is false, so Observable.Never replaces the timer and
        // cleanup stops.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[CleanupWorkerService] New schedule | cleanup timeout: {CleanupTimeout}, file timeout: {FileTimeToLive} | directories: {targetDirectories.Count}");
                }
                return CleanupTimeout > TimeSpan.Zero && FileTimeToLive > TimeSpan.Zero && targetDirectories.Count > 0
                    ? Observables.BlockingTimer(CleanupTimeout.Value, "FolderCleanup", null)
                    : Observable.Never<long>();
            })
            .Switch()
            .Subscribe(() => Cleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => TargetDirectoriesInternal;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Returning early on an equal value avoids a change notification that would rebuild
            // the cleanup schedule for nothing.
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
    /// Each call adds one entry, and disposing the returned handle removes one matching entry. A
    /// directory added twice therefore stays registered until both handles are disposed.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled) 
            Log.Debug($"Adding directory {directoryInfo} to cleanup list, targets: {targetDirectories.Items.DumpToString()}");
        targetDirectories.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) Log.Debug($"Removing directory {directoryInfo} from cleanup list, targets: {targetDirectories.Items.DumpToString()}");
            targetDirectories.Remove(directoryInfo);
        });
    }

    /// <summary>
    /// Failures are caught at three levels: per file, per directory and for the whole pass. One bad
    /// file or directory does not stop the rest, and no exception reaches the timer subscription.
    /// </summary>
    private static void Cleanup(IClock clock, TimeSpan timeToLive, DirectoryInfo[] targetDirectories)
    {
        using var benchmark = new BenchmarkTimer($"Cleanup, timeToLive: {timeToLive}", Log);
        try
        {
            void Perform()
            {
                if (timeToLive <= TimeSpan.Zero)
                {
                    benchmark.Step($"Cleanup skipped, timeToLive: {timeToLive}");
                    return;
                }

                benchmark.Step($"Cleaning up files older than {timeToLive.TotalDays:F1} days, directories: {targetDirectories.DumpToString()}");
                foreach (var targetDirectory in targetDirectories)
                {
                    benchmark.Step($"Processing directory {targetDirectory}");
                    try
                    {
                        // Refresh reloads cached file system state, so Exists reflects a directory
                        // created or deleted since the DirectoryInfo was built.
                        targetDirectory.Refresh();
                        if (targetDirectory.Exists == false)
                        {
                            benchmark.Step($"Directory {targetDirectory} doesn't exist");
                        }
                        else
                        {
                            // The file list is read in full before any deletion, so the
                            // enumeration does not run while files are being removed.
                            var files = targetDirectory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();

                            bool ShouldDelete(FileInfo x)
                            {
                                return IsFileOld(x, clock, timeToLive);
                            }

                            var filesToDelete = files.Where(ShouldDelete).ToArray();
                            var spaceFreed = 0L;
                            foreach (var file in filesToDelete)
                            {
                                try
                                {
                                    // The length is read before Delete and added to spaceFreed
                                    // only after Delete succeeds, so failed deletions are not
                                    // counted as freed space.
                                    var fileLength = file.Length;
                                    benchmark.Step($"Deleting file {targetDirectory}/{file.Name}(size: {fileLength})");
                                    file.Delete();
                                    spaceFreed += fileLength;
                                }
                                catch (Exception e)
                                {
                                    Log.Warn($"Failed to delete file: {file.Name}", e);
                                    benchmark.Step($"Failed to delete file {targetDirectory}/{file.Name}, {e.Message}");
                                }
                            }
                            benchmark.Step($"Directory cleared {targetDirectory}, space freed: {spaceFreed}, files count: {filesToDelete.Length}/{files.Length}");
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"Failed to process directory {targetDirectory}", ex);
                        benchmark.Step($"Failed to process directory {targetDirectory}, {ex.Message}");
                    }
                }
            }

            Perform();
        }
        catch (Exception e)
        {
            Log.Warn("Error while cleaning up trash", e);
            benchmark.Step($"Error while cleaning up trash, {e.Message}");
        }
        finally
        {
            benchmark.Step("Cleanup finished");
        }
    }

    private static bool IsFileOld(FileInfo file, IClock clock, TimeSpan timeToLive)
    {
        // Missing and read-only files are never treated as old, and a non-positive time-to-live
        // disables deletion.
        if (!file.Exists || file.IsReadOnly || timeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        // Example: the clock reads 10:00 UTC, the last write was 07:00 UTC and timeToLive is 2
        // hours. The difference of 3 hours exceeds 2 hours, so the file is deleted. An age of
        // exactly 2 hours is kept.
        var diff = clock.UtcNow - file.LastWriteTimeUtc;
        return diff > timeToLive;
    }
}
