/*
 * Deletes files older than a time-to-live from a set of registered directories, on a timer. The
 * constructor merges changes to the TTL, to the timeout and to the directory count into one
 * stream. Each change switches to a fresh timer, or to a stream that never fires when the settings
 * are incomplete, and each timer value runs a cleanup over a snapshot of the directories.
 * AddDirectory registers a directory and returns a disposable that unregisters it. Cleanup walks
 * each directory recursively, deletes expired files and records every step through a benchmark
 * timer, catching failures per file, per directory and for the whole run.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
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
    
    private readonly SourceList<DirectoryInfo> targetDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesRead;

    /// <summary>
    /// Backing fields for the reactive properties; null or non-positive values keep the cleanup
    /// timer stopped.
    /// </summary>
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Keeps TargetDirectories as a read-only mirror of the source list; the subscription is
        // tied to Anchors so it lives as long as the service.
        targetDirectories.Connect().Bind(out targetDirectoriesRead).Subscribe().AddTo(Anchors);
        // A FileTimeToLive, CleanupTimeout and TargetDirectories changes must stop the current cleanup timer (if exists) and must start a new one
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                Log.Debug(() => $"CleanupTimeout is set to {CleanupTimeout}, TTL: {FileTimeToLive}, folders: {targetDirectories.Count}");
                // Comparisons with a null TimeSpan? are false, so a null or non-positive value, or
                // an empty list, selects Never; because of Switch this also cancels any timer
                // already running. Example: CleanupTimeout = null gives Never, so nothing is
                // deleted.
                if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectories.Count <= 0)
                {
                    return Observable.Never<long>();
                }
                
                return Observables.BlockingTimer(CleanupTimeout.Value);
            })
            .Switch()
            .Subscribe(() =>
            {
                // The TTL is read when the timer fires, not when it was started; MaxValue means no
                // file can be old enough. ToArray takes a snapshot, so list changes during the run
                // don't affect it.
                var ttl = FileTimeToLive ?? TimeSpan.MaxValue;
                CleanupDirectories(clock, ttl, targetDirectories.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    private static void CleanupDirectories(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directories)
    {
        using var performanceTraceFormatter = new BenchmarkTimer($"Cleanup of directories (CleanupTimeout: {fileTimeToLive})", Log);
        try
        {
            // A non-positive TTL returns early; the finally block still records "Cleanup done".
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                performanceTraceFormatter.Step($"File's TTL cleanup is skipped, CleanupTimeout: {fileTimeToLive}");
                return;
            }
            
            performanceTraceFormatter.Step($"File's TTL cleanup started, CleanupTimeout: {fileTimeToLive.TotalDays}s, directories:{directories.DumpToString()}");
            for (var i = 0; i < directories.Length; i++)
            {
                var directory = directories[i];
                performanceTraceFormatter.Step($"Processing directory {directory}");
                try
                {
                    // Refresh re-reads the directory state so Exists reflects the disk now rather
                    // than a cached value.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        performanceTraceFormatter.Step($"Directory {directory} doesn't exist");
                        continue;
                    }
                    
                    var filesToClean = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToDelete = filesToClean.Where(x => IsExpiredFile(x, clock, fileTimeToLive)).ToArray();
                    
                    var totalSpaceCleaned = 0L;
                    for (var j = 0; j < filesToDelete.Length; j++)
                    {
                        var file = filesToDelete[j];
                        try
                        {
                            // The length is read before Delete, and it is added to the total only
                            // after the delete succeeds.
                            var fileLength = file.Length;
                            performanceTraceFormatter.Step($"Deleting File {directory} / {file.Name} ({fileLength} bytes)");
                            file.Delete();
                            totalSpaceCleaned += fileLength;
                        }
                        catch (Exception ex)
                        {
                            // A failing file is logged and skipped so the remaining files are
                            // still processed.
                            Log.Warn("Failed to delete file " + file.Name, ex);
                            performanceTraceFormatter.Step($"Failed to delete file {directory} / {file.Name}, error:{ex.Message}");
                        }
                    }

                    performanceTraceFormatter.Step($"Directory {directory} cleaned-up, space freed: {totalSpaceCleaned}, files deleted: {filesToDelete.Length}, ignored: {filesToClean.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to process temp directory: {directory}", ex);
                    performanceTraceFormatter.Step($"Failed to process directory {directory}, error:{ex.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Failed to cleanup temp files in directories", e);
            performanceTraceFormatter.Step("Failed to cleanup directories, error:" + e.Message);
        }
        finally
        {
            performanceTraceFormatter.Step("Cleanup done");
        }
    }

    private static bool IsExpiredFile(FileInfo file, IClock clock, TimeSpan fileTimeToLive)
    {
        // Missing files, read-only files and a non-positive TTL never count as expired. Example:
        // with a TTL of 7 days, a file last written 8 days ago is expired (8 > 7), while one
        // written exactly 7 days ago is not.
        if (file is not { Exists: true, IsReadOnly: false } || !(fileTimeToLive > TimeSpan.Zero)) return false;
        return clock.UtcNow - file.LastWriteTimeUtc > fileTimeToLive;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesRead;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        // The change is raised only when the value differs, so setting the same value does not
        // restart the timer.
        set => RaiseAndSetIfChanged(ref fileTimeToLive, value);
    }

    public TimeSpan? CleanupTimeout
    {
        get => cleanupTimeout;
        set => RaiseAndSetIfChanged(ref cleanupTimeout, value);
    }

    /// <summary>
    ///  Adds directory which will be monitored
    /// </summary>
    /// <param name="directory">Directory to monitor</param>
    /// <returns>Disposable which can be used to remove directory from the watchlist</returns>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        // The check avoids building the dumped list string when debug logging is off.
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding folder {directory} to the list: {targetDirectories.Items.DumpToString()}");
        }
        targetDirectories.Add(directory);
        // Disposing removes the directory again; the count change restarts the timer, or stops it
        // when the list becomes empty.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing folder {directory} from the list: {targetDirectories.Items.DumpToString()}");
            }

            targetDirectories.Remove(directory);
        });
    }
}
