/*
 * Periodically deletes files older than a set age from registered directories and all their
 * subdirectories. Callers register a directory with AddDirectory and unregister it by disposing
 * the returned handle, and the list is mirrored into a read-only bound collection. The constructor
 * rebuilds the timer whenever either timespan property or the directory count changes. Each tick
 * snapshots the directory list and time-to-live, then hands them to a static routine that records
 * progress on a benchmark timer and catches failures per file, per directory and for the whole
 * run.
 */
using System;
using System.Collections.Generic;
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

    private readonly SourceList<DirectoryInfo> directories = new();

    private readonly ReadOnlyObservableCollection<DirectoryInfo> directoriesObs;

    private TimeSpan? fileTimeToLive;

    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        directories
            .Connect()
            .Bind(out directoriesObs)
            .Subscribe()
            .AddTo(Anchors);

        // Any property change or count change yields a new inner stream, and Switch drops the
        // previous one, so only the latest settings drive ticks.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(directories.Connect().CountChanged().ToUnit())
            .Select(
                _ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Timer] CleanupTimeout= {CleanupTimeout}, FileTimeToLive={FileTimeToLive}, CountOfDirectoriesToMonitor={directories.Count}");
                    }

                    // Cleanup stays idle when CleanupTimeout is null or not positive, when
                    // FileTimeToLive is null or not positive, or when no directories are
                    // registered.
                    if (CleanupTimeout is not { } timeout || timeout <= TimeSpan.Zero)
                    {
                        return Observable.Never<long>();
                    }

                    if (FileTimeToLive is { } fileTimeout && fileTimeout > TimeSpan.Zero && directories.Count > 0)
                    {
                        return Observables.BlockingTimer(timeout, "folders cleanup");
                    }

                    return Observable.Never<long>();
                })
            .Switch()
            .Subscribe(() => OnTimerTicked(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => directoriesObs;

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

    public IDisposable AddDirectory(DirectoryInfo target)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[Add] {target} to {directories.Items.DumpToString()}");
        }
        directories.Add(target);

        // Disposing removes one matching entry. The list allows duplicates, so a directory added
        // twice is scanned twice per tick and needs two disposals to leave.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Remove] {target} from {directories.Items.DumpToString()}");
            }
            directories.Remove(target);
        });
    }

    private static void OnTimerTicked(IClock clock, TimeSpan timeToLive, DirectoryInfo[] directories)
    {
        // Disposed at the end of the method, after the finally step below is recorded, including
        // on the early return.
        using var benchmark = new BenchmarkTimer($"Folder cleanup of {timeToLive}", Log);
        try
        {
            if (timeToLive <= TimeSpan.Zero)
            {
                benchmark.Step($"Ignoring job, TimeToLive= {timeToLive}");
                return;
            }

            benchmark.Step($"Processing {timeToLive.TotalDays} days old files ({directories.DumpToString()})");
            foreach (var dir in directories)
            {
                benchmark.Step($"Preparing {dir}");
                try
                {
                    // Refresh drops the cached state, so Exists reflects the disk at tick time
                    // rather than when the DirectoryInfo was created or last read.
                    dir.Refresh();
                    if (!dir.Exists)
                    {
                        benchmark.Step($"Directory {dir} does not exist, ignoring");
                        continue;
                    }

                    // The full listing is materialized before any deletion, so removals don't
                    // disturb enumeration, and its length gives the denominator of the matched/all
                    // summary.
                    var allFiles = dir.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var filesToBeDeleted = allFiles
                        .Where(file => CanBeDeleted(file, clock, timeToLive))
                        .ToArray();
                    var deletedBytes = 0L;
                    foreach (var file in filesToBeDeleted)
                    {
                        try
                        {
                            // The size is read before Delete so the byte count is captured while
                            // the file still exists. It is added to the total only when the delete
                            // succeeds.
                            var currentFileSize = file.Length;
                            file.Delete();
                            benchmark.Step($"[{dir}] File {file.Name} ({currentFileSize}) removed");
                            deletedBytes += currentFileSize;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to remove file {file.Name}", ex);
                            benchmark.Step($"[{dir}] Failed to remove file {file.Name}, error: {ex.Message}");
                        }
                    }

                    benchmark.Step($"Directory {dir} cleanup deleted {deletedBytes} bytes, matched: {filesToBeDeleted.Length}/{allFiles.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to remove older files for folder {dir}", ex);
                    benchmark.Step($"Failed to remove older files for folder {dir}, error: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to remove older files", ex);
            benchmark.Step($"Failed to remove older files: {ex.Message}");
        }
        finally
        {
            benchmark.Step("Cleanup done");
        }
    }

    private static bool CanBeDeleted(FileInfo file, IClock clock, TimeSpan fileTimeToLive)
    {
        // Missing and read-only files are never deleted. A non-positive time-to-live matches
        // nothing.
        if (!file.Exists || file.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
        {
            return false;
        }
        // The comparison is strict. With a time-to-live of 7 days, a file last written 8 days
        // before clock.UtcNow is deleted, while one written exactly 7 days before is kept.
        return clock.UtcNow - file.LastWriteTimeUtc > fileTimeToLive;
    }
}
