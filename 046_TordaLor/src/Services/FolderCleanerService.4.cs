/*
 * Deletes files older than a time-to-live from a set of registered directories, on a repeating
 * timer. Directories join through AddDirectory, whose returned disposable removes them again, and
 * the list is mirrored into a read-only bound collection. Any change to either timespan setting or
 * to the directory count rebuilds the timer through Switch, so only the newest configuration
 * drives clean-up. Each tick copies the directory list and runs a static sweep that logs and skips
 * failures per file and per directory.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    /// <summary>
    /// Holds the registered directories; DynamicData's SourceList keeps duplicates, so adding one
    /// directory twice makes each sweep visit it twice.
    /// </summary>
    private readonly SourceList<DirectoryInfo> sourceCache;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        sourceCache = new SourceList<DirectoryInfo>();
        sourceCache
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        // Combines both setting changes and directory-count changes into one trigger stream, so
        // any of them re-evaluates whether a timer should run.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(sourceCache.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"CleanupTimeout: {CleanupTimeout}, FileTimeToLive: {FileTimeToLive}, SourceCount: {sourceCache.Count}");
                }

                var cleanupTimeout = CleanupTimeout;
                var timeToLive = FileTimeToLive;
                // A null or non-positive setting, or an empty list, yields Observable.Never;
                // Switch then drops the previous timer, so no sweep fires until the inputs become
                // valid.
                if (cleanupTimeout == null
                    || cleanupTimeout <= TimeSpan.Zero
                    || timeToLive == null
                    || timeToLive <= TimeSpan.Zero
                    || sourceCache.Count <= 0)
                {
                    return Observable.Never<long>();
                }
                // The clean-up timeout is the timer period.
                return Observables.BlockingTimer(cleanupTimeout.Value, $"{nameof(FolderCleanerService)}::{nameof(CleanupTimeout)} is {CleanupTimeout.Value.TotalDays} days");
            })
            .Switch()
            .Subscribe(
                _ =>
                {
                    // The setting is read again at tick time. If it is null, MaxValue means no
                    // file can be older than the limit, so nothing is deleted.
                    var timeToLive = FileTimeToLive ?? TimeSpan.MaxValue;
                    // The list is copied so that directories added or removed during a sweep do
                    // not change the loop in progress.
                    CleanUp(clock, timeToLive, sourceCache.Items.ToArray());
                })
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Assigning an equal value raises no notification, so the timer is not rebuilt
            // needlessly.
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
            Log.Debug($"Adding directory to cleanup: {directory}, current list: {sourceCache.Items.DumpToString()}");
        }
        sourceCache.Add(directory);
        // Disposing the handle removes the directory; the count change then re-evaluates the
        // timer, which stops when the list empties.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Stop cleaning directory: {directory}, current list: {sourceCache.Items.DumpToString()}");
            }
            sourceCache.Remove(directory);
        });
    }

    private static void CleanUp(IClock clock, TimeSpan timeToLive, params DirectoryInfo[] targetDirectories)
    {
        using var timer = new BenchmarkTimer($"[FolderCleaner] Clean-up folders with ttl: {timeToLive}", Log);
        try
        {
            // Repeats the caller's guard, so a direct call with zero or negative TTL deletes
            // nothing.
            if (timeToLive <= TimeSpan.Zero)
            {
                timer.Step($"[FolderCleaner] File Time ToLive is 0, skipping clean-up: {timeToLive}");
                return;
            }

            timer.Step($"[FolderCleaner] TTL is {timeToLive.TotalDays} days, cleaning in: {targetDirectories.DumpToString()}");
            foreach (var current in targetDirectories)
            {
                timer.Step($"[FolderCleaner] [{current}] refreshing folder state");
                try
                {
                    // Refresh is needed because DirectoryInfo caches Exists; without it, a deleted
                    // or recreated folder would report stale state.
                    current.Refresh();
                    if (!current.Exists)
                    {
                        timer.Step($"[FolderCleaner] [{current}] does not exist (refreshing is required here)");
                        continue;
                    }

                    // The whole recursive listing is materialised before any deletion, so removing
                    // files cannot disturb the enumeration. An access error here skips only this
                    // directory.
                    var files = current.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var outdatedFiles = files.Where(x => IsFileExpired(x, clock, timeToLive)).ToArray();
                    long releasedSpace = 0;
                    foreach (var file in outdatedFiles)
                    {
                        try
                        {
                            // Size is read before Delete, and releasedSpace is added only after
                            // Delete succeeds. The total therefore counts successfully removed
                            // files only.
                            var size = file.Length;
                            file.Delete();
                            releasedSpace += size;
                            timer.Step($"[FolderCleaner] [{current}] Deleted file: {file.Name} ({size} bytes)");
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"[FolderCleaner] Failed to delete file: {file.Name}", ex);
                            timer.Step($"[FolderCleaner] [{current}] failed to delete file {file.Name}: {ex.Message}");
                        }
                    }

                    timer.Step($"[FolderCleaner] [{current}] deleted space: {releasedSpace}, outdated files: {outdatedFiles.Length}/{files.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"[FolderCleaner] Failed to cleanup directory {current}", ex);
                    timer.Step($"[FolderCleaner] [{current}] failed to cleanup: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("[FolderCleaner] Failed to cleanup folders", ex);
            timer.Step("[FolderCleaner] Clean-up failed: " + ex.Message);
        }
        finally
        {
            timer.Step("[FolderCleaner] Clean-up completed");
        }
    }

    private static bool IsFileExpired(FileInfo file, IClock clock, TimeSpan fileTimeToLive)
    {
        // Read-only files are never treated as expired, and so they are never deleted.
        if (!file.Exists || file.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
        {
            return false;
        }
        // Uses a strict comparison: with a 7-day TTL, a file last written 8 days ago expires,
        // while one written exactly 7 days ago stays.
        return clock.UtcNow - file.LastWriteTimeUtc > fileTimeToLive;
    }
}
