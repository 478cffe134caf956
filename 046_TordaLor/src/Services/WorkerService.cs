/*
 * Periodically deletes files older than a time-to-live from a changing set of registered
 * directories, including all their subdirectories. Callers register a directory with AddDirectory
 * and remove it by disposing the returned handle. The directory list, the interval and the
 * time-to-live feed one reactive pipeline that rebuilds the timer whenever any of them changes.
 * Each tick hands a snapshot of the directories to CleanupDirectories, which uses Cleanup to pick
 * outdated files, deletes them, and logs and skips failures per file and per directory.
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

/// <summary>
/// Removes and deletes data that is no longer needed by the service that uses it
/// </summary>
internal sealed class WorkerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(WorkerService).PrepareLogger();

    /// <summary>
    /// The same directory can be added more than once, because Add does not check for an existing
    /// entry.
    /// </summary>
    private readonly SourceList<DirectoryInfo> directories;
    /// <summary>
    /// The Bind subscription in the constructor keeps this read-only view in sync with directories
    /// for as long as Anchors lives.
    /// </summary>
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public WorkerService(IClock clock)
    {
        directories = new SourceList<DirectoryInfo>();
        directories
            .Connect()
            .Bind(out var roTargetDirs)
            .Subscribe()
            .AddTo(Anchors);
        targetDirectories = roTargetDirs;

        // A change to either setting, or to the directory count, yields a new inner sequence, and
        // Switch drops the previous timer so only the latest settings drive cleanup. WhenAnyValue
        // also emits the current values, so the pipeline is evaluated once at construction. Each
        // tick passes an array copy of the items, so registrations made during a run do not affect
        // it.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(directories.Connect().CountChanged().ToUnit())
            .Select(
                _ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Remote trigger, cleanup: {CleanupTimeout}, ttl: {FileTimeToLive}, directories: {directories.Count}");
                    }

                    // Example: a CleanupTimeout of 10 minutes, a TTL of 3 days and one directory
                    // yield the timer. Setting the TTL to null or zero, or removing the last
                    // directory, switches to Never and stops further cleanups.
                    if (CleanupTimeout == null || CleanupTimeout.Value <= TimeSpan.Zero || FileTimeToLive == null || FileTimeToLive.Value <= TimeSpan.Zero || directories.Count <= 0)
                    {
                        // returning empty sequence if cleanup is disabled or there are not valid directories
                        return Observable.Never<long>();
                    }

                    // removing old files each cleanup timeout seconds
                    return Observables.BlockingTimer(CleanupTimeout.Value);
                })
            .Switch()
            .Subscribe(_ => CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal values avoids a change notification, which would otherwise restart
            // the cleanup timer through the constructor pipeline.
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

    /// <summary>
    /// Both adding and disposing change the directory count, so each restarts the timer schedule.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo targetDirectory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Attaching folder to cleaner service: {targetDirectory}, {directories.Items.DumpToString()}");
        }

        directories.Add(targetDirectory);
        return Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Detached folder to cleaner service: {targetDirectory}, {directories.Items.DumpToString()}");
                }

                directories.Remove(targetDirectory);
            });
    }

    private static void CleanupDirectories(IClock clock, TimeSpan ttl, DirectoryInfo[] targetDirectories)
    {
        using var timedAction = new BenchmarkTimer($"Cleanup, TTL: {ttl}", Log);
        try
        {
            if (ttl <= TimeSpan.Zero)
            {
                timedAction.Step($"Skipping cleanup, invalid TTL: {ttl}");
                return;
            }

            timedAction.Step($"Removing all files older than {ttl.TotalDays} days, target directories: {targetDirectories.DumpToString()}");
            for (var i = 0; i < targetDirectories.Length; i++)
            {
                var targetDirectory = targetDirectories[i];
                timedAction.Step($"Cleaning '{targetDirectory}'");

                try
                {
                    // Refresh rereads the directory from disk, so Exists reflects its current
                    // state rather than a cached one.
                    targetDirectory.Refresh();
                    if (targetDirectory.Exists == false)
                    {
                        timedAction.Step($"Skipping non-existing target folder: {targetDirectory}");
                        continue;
                    }

                    // The listing is materialised before any delete. An enumeration error falls
                    // into the per-directory catch and skips only this directory.
                    var allFIles = targetDirectory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var outdatedFiles = allFIles.Where(x => Cleanup(x, clock, ttl)).ToArray();

                    var totalSize = 0L;
                    for (var j = 0; j < outdatedFiles.Length; j++)
                    {
                        var file = outdatedFiles[j];
                        try
                        {
                            // The size is read before Delete because the file is gone afterwards.
                            var fileSize = file.Length;
                            totalSize += fileSize;
                            file.Delete();
                            timedAction.Step($"Folder: {targetDirectory}, file deleted: {file.Name}, size: {fileSize}");
                        }
                        catch (Exception ex)
                        {
                            // A failed delete is logged, and the loop continues with the next
                            // file.
                            Log.Warn($"Failed to remove file: {file.Name}", ex);
                            timedAction.Step($"Folder: {targetDirectory}, failed to delete file: {file.Name}: {ex.Message}");
                        }
                    }

                    timedAction.Step($"Folder: {targetDirectory}, total: {totalSize}b, removed files: {outdatedFiles.Length}, left files: {allFIles.Length}");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to cleanup directory: {targetDirectory}", e);
                    timedAction.Step($"Folder: {targetDirectory}, error: {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            // This catch stops an unexpected error from propagating out of the tick handler.
            Log.Warn("Got unexpected error in cleanup thread", e);
            timedAction.Step($"Unexpected error: {e.Message}");
        }
        finally
        {
            timedAction.Step("Finishing");       
        }
    }

    private static bool Cleanup(FileInfo targetFile, IClock clock, TimeSpan ttl)
    {
        // Read-only files are never treated as outdated, so they are kept whatever their age.
        if (targetFile.Exists == false || targetFile.IsReadOnly || ttl <= TimeSpan.Zero)
        {
            return false;
        }

        // Example: a file last written 10 days before the clock's time, with a TTL of 7 days, is
        // outdated. At exactly 7 days it is kept, because the comparison is strict.
        var age = clock.UtcNow - targetFile.LastWriteTimeUtc;
        return age > ttl;
    }
}
