/*
 * Periodically deletes files that have not been written to for longer than a configured age, from
 * a registered set of directories and all their subdirectories. Callers register directories
 * through AddDirectory and set FileTimeToLive and CleanupTimeout. The constructor's reactive
 * pipeline rebuilds the timer whenever either setting or the directory count changes. Each timer
 * tick runs CleanupFolders over a snapshot of the directories, and IsReadyToCleanup decides which
 * files qualify.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    private readonly SourceList<DirectoryInfo> targetDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesRO;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(
        [NotNull] IClock clock)
    {
        // Mirrors the mutable source list into the read-only collection exposed as
        // TargetDirectories, and stays subscribed until Anchors is disposed.
        targetDirectories
            .Connect()
            .Bind(out targetDirectoriesRO)
            .Subscribe()
            .AddTo(Anchors);

        // Every settings change or directory count change yields a fresh timer, and Switch drops
        // the previous one, so only the latest configuration drives cleanups.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(
                targetDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Preparing cleanup job [CleanupTimeout: {CleanupTimeout}, FileTimeToLive: {FileTimeToLive}, DirectoryCount: {targetDirectories.Count}]...");
                }

                // Lifted comparisons with a null TimeSpan are false, so an unset, zero or negative
                // value, or an empty list, disables cleanup by producing an observable that never
                // fires.
                if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectories.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(CleanupTimeout!.Value, "Folder cleanup");
            })
            .Switch()
            .Subscribe(() =>
            {
                // The directories are copied to an array so that adding or removing entries during
                // a run does not change the set being iterated.
                CleanupFolders(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    /// <summary>
    /// Failures are contained at three levels: a single file, a single directory, or the whole run.
    /// One bad file or folder only logs a warning, and the remaining items are still processed.
    /// </summary>
    private static void CleanupFolders(IClock clock, TimeSpan fileTimeToLive, [NotNull] DirectoryInfo[] targetDirectories)
    {
        using var perfTimer = new BenchmarkTimer($"Cleanup temp folders, FileTimeToLive: {fileTimeToLive}", Log);

        try
        {
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                perfTimer.Step($"Invalid value of FileTimeToLive {fileTimeToLive}");
                return;
            }

            perfTimer.Step($"Removing files older than {fileTimeToLive.TotalDays:F1} days, TargetDirectories: {targetDirectories.DumpToString()}");

            for (var idx = 0; idx < targetDirectories.Length; idx++)
            {
                var targetDirectory = targetDirectories[idx];
                perfTimer.Step($"Iterating target folder {targetDirectory}");

                try
                {
                    // DirectoryInfo caches its state, so Refresh is required before Exists
                    // reflects a folder that was deleted after registration.
                    targetDirectory.Refresh();
                    if (!targetDirectory.Exists)
                    {
                        perfTimer.Step($"Folder info is outdated - folder {targetDirectory} is removed");
                        continue;
                    }

                    // The enumeration is materialised before any deletion, so removing files does
                    // not disturb the directory walk.
                    var fileInfos = targetDirectory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToCleanup = fileInfos.Where(file => IsReadyToCleanup(file, clock, fileTimeToLive)).ToArray();
                    var totalBytesRemoved = 0L;
                    for (var fileIdx = 0; fileIdx < filesToCleanup.Length; fileIdx++)
                    {
                        var fileInfo = filesToCleanup[fileIdx];
                        try
                        {
                            // The size is read before Delete so that it can be added to the byte
                            // total of the folder.
                            var length = fileInfo.Length;
                            perfTimer.Step($"Deleting folder [{targetDirectory}] file {fileInfo.Name} (length: {length} bytes)...");
                            fileInfo.Delete();
                            totalBytesRemoved += length;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to remove file {fileInfo.Name}", ex);
                            perfTimer.Step($"Failed to remove folder [{targetDirectory}] file {fileInfo.Name}, error: {ex.Message}");
                        }
                    }

                    // The second count is the number of candidates selected, which includes files
                    // whose deletion failed.
                    perfTimer.Step($"Folder [{targetDirectory}] cleanup completed - {totalBytesRemoved} bytes removed, {filesToCleanup.Length} files removed, {fileInfos.Length} files processed");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Iteration for folder {targetDirectory} has failed", ex);
                    perfTimer.Step($"Failed to cleanup folder {targetDirectory}, error: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to cleanup folders", ex);
            perfTimer.Step($"Iteration has failed: {ex.Message}");
        }
        finally
        {
            perfTimer.Step("Folders cleanup completed");
        }
    }

    /// <summary>
    /// Read-only and already missing files are never selected. For example, with a seven-day TTL, a
    /// file last written ten days before clock.UtcNow qualifies because ten days is more than
    /// seven.
    /// </summary>
    private static bool IsReadyToCleanup(FileInfo file, IClock clock, TimeSpan fileTimeToLive)
    {
        if (!file.Exists || file.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        return clock.UtcNow - file.LastWriteTimeUtc > fileTimeToLive;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesRO;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal values avoids a change notification, which would otherwise restart
            // the cleanup timer.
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
    /// Disposing the returned handle unregisters the directory. Adding the same instance twice
    /// creates two entries, and each handle removes one of them.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo targetDirectory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory to cleanup list: {targetDirectory}, items: {targetDirectories.Items.DumpToString()}");
        }
        targetDirectories.Add(targetDirectory);

        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory from cleanup list: {targetDirectory}, items: {targetDirectories.Items.DumpToString()}");
            }
            targetDirectories.Remove(targetDirectory);
        });
    }
}
