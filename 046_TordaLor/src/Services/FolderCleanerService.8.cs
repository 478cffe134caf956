/*
 * Periodically deletes files older than a configured age from a set of registered directories and
 * all their subdirectories. The constructor builds a reactive pipeline that rebuilds the tick
 * timer whenever the age limit, the tick interval or the number of directories changes, and the
 * switch drops the previous timer. A timer runs only while both settings are positive and at least
 * one directory is registered. Each tick takes a snapshot of the directory list and runs the
 * cleanup, which logs each step and catches errors per file and per directory. AddDirectory
 * registers a directory and returns a handle that unregisters it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    private readonly SourceList<DirectoryInfo> targetDirectoriesSource = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Mirrors the source list into the read-only collection returned by TargetDirectories; the
        // subscription stays in Anchors until the service is disposed.
        targetDirectoriesSource
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        // Three triggers are merged into one signal: either setting changing, or the directory
        // count changing through AddDirectory or its disposal.
        this.WhenAnyValue(
                x => x.FileTimeToLive,
                x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectoriesSource.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Folder cleaner] Configuration changed: {CleanupTimeout} / {FileTimeToLive}, target directories: {targetDirectoriesSource.Count} items");
                }
                var cleanupTimeout = CleanupTimeout;
                var fileTimeToLive = FileTimeToLive;
                // Lifted comparisons on a null TimeSpan? yield false, so a null, zero or negative
                // setting disables the timer. For example, a 1 hour interval, a 7 day limit and 2
                // directories start a timer, but a null interval returns Never.
                if (cleanupTimeout > TimeSpan.Zero && fileTimeToLive > TimeSpan.Zero && targetDirectoriesSource.Count > 0)
                {
                    return cleanupTimeout.Value.BlockingTimer("FolderCleanerService");
                }

                // Never emits nothing, and because the result is switched, it also cancels any
                // timer started by an earlier configuration.
                return Observable.Never<long>();
            })
            .Switch()
            .Subscribe(() => CleanTargetDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray()))
            .AddTo(Anchors);
    }

    /// <summary>
    /// The time to live is read when the tick fires, and a null value becomes TimeSpan.MaxValue,
    /// which no file age can exceed. The array is a snapshot, so directories added or removed
    /// mid-tick do not affect the running pass.
    /// </summary>
    private static void CleanTargetDirectories(IClock clock, TimeSpan timeToLive, [NotNull] DirectoryInfo[] targetDirectories)
    {
        using var benchmark = new BenchmarkTimer($"[Folder cleaner] Cleanup tick, time to live = {timeToLive}", Log);
        try
        {
            if (timeToLive <= TimeSpan.Zero)
            {
                benchmark.Step($"Invalid timeout value: {timeToLive}");
                return;
            }

            benchmark.Step($"Cleaning {timeToLive.TotalDays:F1} days old files from directories:\n\t{targetDirectories.DumpToString()}");

            for (var index = 0; index < targetDirectories.Length; index++)
            {
                var targetDirectory = targetDirectories[index];
                benchmark.Step($"Cleaning target directory {targetDirectory}...");
                try
                {
                    // DirectoryInfo caches its state, so Refresh makes Exists reflect the disk now
                    // and not when the directory was added.
                    targetDirectory.Refresh();
                    if (!targetDirectory.Exists)
                    {
                        benchmark.Step($"Directory {targetDirectory} doesn't exist, skipping...");
                        continue;
                    }

                    // The recursive listing is fully materialized before any deletion. An
                    // enumeration failure lands in the per-directory catch, and the loop moves on
                    // to the next directory.
                    var allFiles = targetDirectory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();

                    var filesToDelete = allFiles.Where(x => IsOrphan(x, clock, timeToLive)).ToArray();

                    var cleanedSpace = 0L;
                    for (var fileIndex = 0; fileIndex < filesToDelete.Length; fileIndex++)
                    {
                        var fileInfo = filesToDelete[fileIndex];
                        try
                        {
                            // The size is read before Delete, and cleanedSpace grows only after a
                            // delete succeeds, so failed files are not counted. The summary's
                            // deleted count is still the number of candidates.
                            var fileSize = fileInfo.Length;
                            benchmark.Step($"Deleting {targetDirectory}: {fileInfo.Name} - {fileSize} bytes");
                            fileInfo.Delete();
                            cleanedSpace += fileSize;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn("Failed to remove outdated file: " + fileInfo.Name, ex);
                            benchmark.Step($"Failed to remove {targetDirectory}: {fileInfo.Name} - {ex.Message}");
                        }
                    }
                    benchmark.Step($"Directory {targetDirectory} cleaned, size = {cleanedSpace} bytes, files deleted: {filesToDelete.Length}/{allFiles.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to enumerate directory {targetDirectory}", ex);
                    benchmark.Step($"Failed to enumerate directory {targetDirectory} - {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            // This only catches failures outside the per-directory handlers; the finally block
            // still logs Finished either way.
            Log.Warn("Failed to clean target directories", ex);
            benchmark.Step($"Failed to clean target directories: {ex.Message}");
            return;
        }
        finally
        {
            benchmark.Step("Finished");
        }
    }

    private static bool IsOrphan(FileInfo fileInfo, IClock clock, TimeSpan timeToLive)
    {
        // Read-only files and files that vanished since enumeration are never treated as orphans.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || timeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        // The comparison is strict. With a 7 day limit, a file last written 9 days ago is deleted,
        // but one written exactly 7 days ago is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > timeToLive;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // An equal value returns early, so no PropertyChanged is raised and the timer is not
            // rebuilt.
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
    /// Adding changes the count, which re-evaluates the timer. Disposing the returned handle
    /// removes the directory and triggers the same re-evaluation.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding target directory: {directoryInfo}, current state: {targetDirectoriesSource.Items.DumpToString()}");
        }
        targetDirectoriesSource.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing target directory: {directoryInfo}, current state: {targetDirectoriesSource.Items.DumpToString()}");
            }
            targetDirectoriesSource.Remove(directoryInfo);
        });
    }
}
