/*
 * Deletes files older than a configurable age from a set of registered directories, on a repeating
 * timer. Changes to the age limit, the interval or the number of directories rebuild the timer,
 * and Switch drops the previous one so only the latest configuration drives cleanup. A missing or
 * non-positive setting, or an empty directory list, swaps in a never-firing observable, which
 * pauses cleanup. Each timer emission snapshots the directories and runs a recursive sweep that
 * logs failures per file and per directory instead of stopping.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FileCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FileCleanerService).PrepareLogger();

    /// <summary>
    /// Duplicates are not checked, so the same directory can be registered more than once and is
    /// then swept more than once.
    /// </summary>
    private readonly ISourceList<DirectoryInfo> targetDirectoriesSource;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FileCleanerService([NotNull] IClock clock)
    {
        targetDirectoriesSource = new SourceList<DirectoryInfo>();
        // Keeps TargetDirectories in sync with the source list. The subscription is added to
        // Anchors, so it ends when the service is disposed.
        targetDirectoriesSource.Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectoriesSource.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[FolderCleaner] Configuration updated - {nameof(CleanupTimeout)}: {CleanupTimeout}, {nameof(FileTimeToLive)}: {FileTimeToLive}, TargetDirectories: {targetDirectoriesSource.Count}");
                }

                // Null counts as zero here. For example, CleanupTimeout of 10 minutes with
                // FileTimeToLive null yields Never, so no cleanup runs until both settings are
                // positive.
                if ((CleanupTimeout ?? TimeSpan.Zero) <= TimeSpan.Zero ||
                    (FileTimeToLive ?? TimeSpan.Zero) <= TimeSpan.Zero ||
                    targetDirectoriesSource.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                // Value cannot be null here because the check above already rejected a null
                // CleanupTimeout.
                return Observables.BlockingTimer(CleanupTimeout.Value, "Cleanup timer");
            })
            .Switch()
            .Subscribe(_ => CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping unchanged values avoids a change notification, which would otherwise
            // rebuild and restart the timer.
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
            Log.Debug($"Adding directory: {directory}, currentItems: {targetDirectoriesSource.Items.DumpToString()}");
        }

        targetDirectoriesSource.Add(directory);

        // DirectoryInfo does not override equality, so disposal removes this exact instance, not
        // any entry with the same path.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory: {directory}, currentItems: {targetDirectoriesSource.Items.DumpToString()}");
            }

            targetDirectoriesSource.Remove(directory);
        });
    }

    private static void CleanupDirectories(
        IClock clock,
        TimeSpan timeToLive,
        DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Cleanup directories, time to live: {timeToLive}", Log);
        try
        {
            var clock1 = clock;
            // The caller already guards this case on its path; the check only matters for other
            // calls.
            if (timeToLive <= TimeSpan.Zero)
            {
                timer.Step($"Nothing to cleanup, timeToLive: {timeToLive}");
                return;
            }

            timer.Step($"Cleaning up {(timeToLive.TotalDays):F1} days old files in directories:{directories.DumpToString()}");
            foreach (var directory in directories)
            {
                timer.Step($"Processing directory: {directory}");
                try
                {
                    // DirectoryInfo caches its state, so Refresh is needed before Exists reflects
                    // the disk now.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        timer.Step($"Directory {directory} does not exist, skipping");
                        continue;
                    }
                    else
                    {
                        // The full recursive listing is materialised before any deletion, so
                        // deleting does not disturb enumeration. An error while listing anywhere
                        // in the tree is caught below and skips the whole directory.
                        var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var removedFiles = allFiles.Where(file => IsFileOutdated(file, clock1, timeToLive)).ToArray();

                        long totalRemovedSize = 0;
                        for (var index = 0; index < removedFiles.Length; index++)
                        {
                            var item = removedFiles[index];
                            try
                            {
                                // The size is read before Delete, because the file is gone
                                // afterwards. It is added to the total only after a successful
                                // delete.
                                var fileSize = item.Length;
                                item.Delete();
                                totalRemovedSize += fileSize;
                                timer.Step($"Processing directory: {directory} - Removed outdated file {item.Name} (size: {fileSize})");
                            }
                            catch (Exception ex)
                            {
                                Log.Warn("Failed to remove outdated file: " + item.Name, ex);
                                timer.Step($"Processing directory: {directory} - Failed to remove outdated file {item.Name}: {ex.Message}");
                            }
                        }

                        timer.Step($"Processing directory: {directory} - Completed removal of outdated files - removed {totalRemovedSize}b, { removedFiles.Length } from { allFiles.Length } files in total");
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to clean {directory}", ex);
                    timer.Step($"Processing directory: {directory} - Failed: {ex.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Cleanup failed", e);
            timer.Step("Failed: " + e.Message);
        }
        finally
        {
            timer.Step("Cleanup finished");
        }
    }

    private static bool IsFileOutdated(FileInfo info, IClock clock, TimeSpan timeToLive)
    {
        // Missing and read-only files are never treated as outdated, so they survive every sweep.
        if (!info.Exists || info.IsReadOnly || timeToLive <= TimeSpan.Zero)
        {
            return false;
        }
        // For example, with now at 12:00 UTC, a last write at 09:00 and a time to live of 2h, the
        // age is 3h > 2h, so the file is outdated. An age exactly equal to the time to live is
        // kept.
        return clock.UtcNow - info.LastWriteTimeUtc > timeToLive;
    }
}
