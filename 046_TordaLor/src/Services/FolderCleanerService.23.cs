/*
 * Periodically deletes files whose last write is older than a configured time-to-live from
 * registered directories and all their subdirectories. Callers register a directory through
 * AddDirectory and unregister it by disposing the returned handle, while TargetDirectories mirrors
 * the current set read-only. Any change to the timeout, the time-to-live or the directory count
 * rebuilds the timer, and Switch drops the previous timer so only the latest settings tick. On
 * each tick Cleanup gets a snapshot of the directories and catches failures per file, per
 * directory and overall, so one bad entry does not stop the rest.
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

    private readonly SourceList<DirectoryInfo> targetDirectories;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesRo;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        targetDirectories = new SourceList<DirectoryInfo>();
        // Bind keeps the read-only collection in step with the source list for as long as Anchors
        // lives.
        targetDirectories.Connect().Bind(out targetDirectoriesRo).Subscribe().AddTo(Anchors);
        // WhenAnyValue emits the current values on subscription, so the timer is set up at
        // construction, not only after the first change.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Do(_ =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"Reinitializing timer, timeout: {CleanupTimeout}, timeToLive: {FileTimeToLive}, diectionaries: {targetDirectories.Count}");
            })
            .Select(_ =>
            {
                // Both settings must be positive and at least one directory present; for example a
                // one-hour timeout and seven-day TTL with no directories yields Never, so nothing
                // ticks until a directory is added.
                if (CleanupTimeout is not { } mcleanupTimeout || mcleanupTimeout <= TimeSpan.Zero || fileTimeToLive is not { } mfileTimeToLive || mfileTimeToLive <= TimeSpan.Zero || targetDirectories.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return mcleanupTimeout.BlockingTimer("Next tick of folder cleanup", null);
            })
            .Switch()
            .Subscribe(() => Cleanup(clock, fileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
            .AddTo(Anchors);
    }

    private static void Cleanup(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directories)
    {
        using var bmh = new BenchmarkTimer($"Folder cleanup, timeToLive: {fileTimeToLive}", Log);

        try
        {
            // Cleanup is static and accepts any value, so it repeats the positive-TTL check
            // itself.
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                bmh.Step($"Incorrect file cleanup TTL: {fileTimeToLive}");
                return;
            }

            bmh.Step($"Eligible for futher processing, timeToLive: {fileTimeToLive.TotalDays} days, directories: {directories.DumpToString()}");
            foreach (var targetDirectory in directories)
            {
                bmh.Step($"Performing cleanup of folder {targetDirectory}");
                try
                {
                    // DirectoryInfo caches its state, so Refresh is needed for Exists to reflect
                    // the disk now.
                    targetDirectory.Refresh();
                    if (!targetDirectory.Exists)
                    {
                        bmh.Step($"Target directory {targetDirectory} doesn't exist, nothing to cleanup");
                        continue;
                    }

                    // The full listing is materialized before any deletion; a failure while
                    // enumerating lands in the per-directory catch.
                    var allFiles = targetDirectory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToCleanup = allFiles.Where(file => IsEligibleForCleanup(file, clock, fileTimeToLive)).ToArray();
                    var totalCleanedUp = 0L;
                    for (var index = 0; index < filesToCleanup.Length; index++)
                    {
                        var fileInfo = filesToCleanup[index];
                        try
                        {
                            // Size is read before Delete and added to the total only once Delete
                            // returns without throwing.
                            var deletedFileSize = fileInfo.Length;
                            fileInfo.Delete();
                            totalCleanedUp += deletedFileSize;
                            bmh.Step($"Target directory {targetDirectory}: deleted file {fileInfo.Name} with {deletedFileSize} bytes");
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to cleanup file {fileInfo.Name}", e);
                            bmh.Step($"Target directory {targetDirectory}: Failed delete file {fileInfo.Name}, {e.Message}");
                        }
                    }

                    // The checked count is the eligible files, not all files found.
                    bmh.Step($"Target directory {targetDirectory}: cleanedUp {totalCleanedUp} bytes, checked {filesToCleanup.Length} of {allFiles.Length} files");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to cleanup directory {targetDirectory}", ex);
                    bmh.Step($"Failed cleanup of folder {targetDirectory}, {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to perform folder cleanup", ex);
            bmh.Step($"Folder cleanup failed: {ex.Message}");
        }
        finally
        {
            // Runs even after the early return for a bad TTL.
            bmh.Step("Folder cleanup completed");
        }
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesRo;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // An equal value raises no change, so the timer is not rebuilt needlessly.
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
    /// Duplicate adds are kept as separate entries; disposing the handle removes this same
    /// DirectoryInfo instance from the list.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory {directoryInfo}: {targetDirectories.Items.DumpToString()}");
        }
        targetDirectories.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory {directoryInfo}: {targetDirectories.Items.DumpToString()}");
            }
            targetDirectories.Remove(directoryInfo);
        });
    }

    private static bool IsEligibleForCleanup(FileInfo fileInfo, IClock clock, TimeSpan timeToLiveSinceLastWrite)
    {
        // Missing and read-only files are never deleted.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || timeToLiveSinceLastWrite <= TimeSpan.Zero)
        {
            return false;
        }
        // The comparison is strict: with a seven-day TTL, a file last written eight days ago
        // qualifies, one written exactly seven days ago does not.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > timeToLiveSinceLastWrite;
    }
}
