/*
 * Deletes old files from a set of registered directories on a repeating schedule. Callers register
 * a directory with AddDirectory and drop it by disposing the returned handle. A reactive pipeline
 * rebuilds the schedule whenever FileTimeToLive, CleanupTimeout or the directory count changes.
 * Each tick runs PerformCleanup on a snapshot of the list. A file is deleted once its last write
 * is older than the lifetime.
 */
using TordaLor.Scaffolding;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Logging;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    /// <summary>
    /// The editable source list; targetDirectoriesObservable is the read-only view bound from it in
    /// the constructor.
    /// </summary>
    private readonly SourceList<DirectoryInfo> targetDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesObservable;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Keeps the bound collection in step with the source list for as long as Anchors holds the
        // subscription.
        targetDirectories
            .Connect()
            .Bind(out targetDirectoriesObservable)
            .Subscribe()
            .AddTo(Anchors);

        // Any change to either setting or to the directory count produces a new timer; Switch
        // drops the previous one, so only the latest settings drive cleanup.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled) Log.Debug(() => $"[FolderCleanerService] CleanupTimeout = {CleanupTimeout}, FileTimeToLive = {FileTimeToLive}, targets.Count = {targetDirectories.Count}");
                // A null, zero or negative timeout, or an empty list, yields Never, which stops
                // cleanup until a later change starts it again.
                if (CleanupTimeout is not > TimeSpan.Zero || targetDirectories.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return CleanupTimeout.Value.BlockingTimer();
            })
            .Switch()
            .Subscribe(() => PerformCleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesObservable;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal values avoids raising a change, which would otherwise rebuild the
            // timer.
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
    /// The same instance can be added twice. Each returned handle removes only one matching entry
    /// when disposed.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => $"[FolderCleanerService] Adding directory to the clean list: {directory}, targets: {targetDirectories.Items.DumpToString()}");
        }
        targetDirectories.Add(directory);

        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(() => $"[FolderCleanerService] Removing directory from the clean list: {directory}, targets: {targetDirectories.Items.DumpToString()}");
            }

            targetDirectories.Remove(directory);
        });
    }

    /// <summary>
    /// Errors are handled at three levels: per file, per directory and for the whole pass. A
    /// failure at one level does not stop the others. Nothing is thrown back into the timer
    /// pipeline.
    /// </summary>
    private static void PerformCleanup(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directories)
    {
        using var performanceTimer = new BenchmarkTimer($"performed cleanup, file time to live: {fileTimeToLive}", Log);

        try
        {
            // A lifetime of zero or less is logged and ignored, so a bad setting deletes nothing.
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                performanceTimer.Step($"Invalid time interval to live: {fileTimeToLive}");
                return;
            }

            performanceTimer.Step($"preparing to do clean up for directories ({fileTimeToLive.TotalDays} days time to live, {directories.DumpToString()})");
            foreach (var directory in directories)
            {
                performanceTimer.Step($"Processing directory: {directory}");
                try
                {
                    // Refresh clears cached state so that Exists reflects a directory removed
                    // since the last pass.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        performanceTimer.Step($"Directory {directory} no longer exists");
                        continue;
                    }

                    // Subdirectories are included, but only files are deleted, never folders.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToCleanup = allFiles.Where(x => IsReadyToCleanup(x, clock, fileTimeToLive)).ToArray();
                    var cleanedupSize = 0L;

                    for (var fileIdx = 0; fileIdx < filesToCleanup.Length; fileIdx++)
                    {
                        var file = filesToCleanup[fileIdx];
                        try
                        {
                            // The size is read before Delete so the byte total counts what was
                            // removed.
                            var fileSize = file.Length;
                            file.Delete();
                            performanceTimer.Step($"Processing directory: {directory}, deleted file {file.Name} (size {fileSize})");
                            cleanedupSize += fileSize;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to cleanup file: {file.Name}", ex);
                            performanceTimer.Step($"Processing directory: {directory}, failed to cleanup file {file.Name} ({ex.Message})");
                        }
                    }

                    performanceTimer.Step($"Processing directory: {directory}, removed {cleanedupSize} bytes, {filesToCleanup.Length}/{allFiles.Length} files");
                }
                catch (Exception ex)
                {
                    Log.Warn($"An error occurred while performing cleaning up for directory {directory}", ex);
                    performanceTimer.Step($"Processing directory: {directory}, failed to cleaup: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Error occurred while performing scheduled cleanup", ex);
            performanceTimer.Step("Failed to do full cleanup: " + ex.Message);
        }
        finally
        {
            performanceTimer.Step("Disposing benchmark timer");
        }
    }

    private static bool IsReadyToCleanup(FileInfo fileInfo, IClock clock, TimeSpan expiration)
    {
        // Read-only files and files gone since enumeration are kept.
        if (!fileInfo.Exists||fileInfo.IsReadOnly)
        {
            return false;
        }
        
        if (expiration <= TimeSpan.Zero)
        {
                return false;
        }
        // For example, with a 7-day lifetime a file last written 8 days ago is deleted. One
        // written exactly 7 days ago stays, because the comparison is strict.
        var result = clock.UtcNow - fileInfo.LastWriteTimeUtc > expiration;
        return result;
    }
}
