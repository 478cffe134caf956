/*
 * Periodically deletes files older than a configurable age from a registered set of directories
 * and all their subdirectories. The constructor rebuilds a cleanup timer whenever FileTimeToLive,
 * CleanupTimeout or the number of registered directories changes. Each tick runs
 * CleanupDirectories over a snapshot of the registered directories. Callers register a directory
 * through AddDirectory and unregister it by disposing the returned handle. The constructor's
 * subscriptions are added to Anchors.
 */
using System.Collections.ObjectModel;
using DynamicData;

namespace TordaLor.Services;

internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleaner).PrepareLogger();
    private readonly SourceList<DirectoryInfo> directoriesSource = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> directories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleaner(IClock clock)
    {
        // Switch drops the previous timer whenever a new one is selected, so changing either
        // setting or the directory count restarts the schedule instead of stacking timers.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout).ToUnit()
            .Merge(directoriesSource.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"CleanupTimeout updated: {CleanupTimeout} (FileTimeToLive={FileTimeToLive}, directories={directoriesSource.Count})");
                }
                
                // Cleanup is scheduled only when both settings are set and positive and at least
                // one directory is registered; otherwise Observable.Never keeps the pipeline idle
                // until the next change.
                return CleanupTimeout is { } cleanupSchedule && cleanupSchedule > TimeSpan.Zero && FileTimeToLive is { } ttl && ttl > TimeSpan.Zero && directoriesSource.Count > 0
                    ? cleanupSchedule.BlockingTimer(nameof(clock))
                    : Observable.Never<long>();
            })
            .Switch()
            .Subscribe(() =>
            {
                // The directory list is copied to an array so later AddDirectory calls or handle
                // disposals do not alter the set being walked; a null ttl becomes MaxValue, which
                // no file age exceeds.
                FolderCleaner.CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, directoriesSource.Items.ToArray());
            }).AddTo(Anchors);

        directoriesSource.Connect().Bind(out directories).Subscribe().AddTo(Anchors);
    }

    private static void CleanupDirectories(IClock clock, TimeSpan ttl, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Folder cleanup with ttl {ttl}", Log);
        try
        {
            if (ttl <= TimeSpan.Zero)
            {
                timer.Step($"Aborting folder cleanup due to zero ttl: {ttl}");
                return;
            }
                
            timer.Step($"Removing files with lifetime older than {ttl.TotalDays:F2} days from directories {directories.DumpToString()}");
            foreach (var directory in directories)
            {
                timer.Step($"Cleaning files in [{directory}]...");
                // An error for one directory, such as enumeration failing, is logged and the next
                // directory is still processed.
                try
                {
                    // Refresh re-reads the directory state so Exists reflects the disk now rather
                    // than a cached earlier check.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        timer.Step($"Directory does not exists, skipping [{directory}]");
                        continue;
                    }
                    // Files in every nested folder are listed and collected into an array up
                    // front, so deletions do not disturb enumeration; folders themselves are never
                    // removed.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToRemove = allFiles.Where(file => IsSuitableForCleanup(file, clock, ttl)).ToArray();
                    var cummulativeFileSize = 0L;
                    for (var idx = 0; idx < filesToRemove.Length; idx++)
                    {
                        var file = filesToRemove[idx];
                        // A failure on one file is logged and the loop moves on; only files
                        // actually deleted add to the freed byte total.
                        try
                        {
                            var fileSize = file.Length;
                            file.Delete();
                            timer.Step($"[{directory}], removed file {file.Name} ({fileSize}) bytes");
                            cummulativeFileSize += fileSize;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to remove file {file.Name}", ex);
                            timer.Step($"[{directory}] Failed to remove file {file.Name}, reason: {ex.Message}");
                        }
                    }
                    timer.Step($"[{directory}] Successfully freed {cummulativeFileSize} bytes, {filesToRemove.Length} out of {allFiles.Length} files removed");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to cleanup files in directory {directory}", ex);
                    timer.Step($"Failed to cleanup files in [{directory}], reason: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to perform routine folder cleanup", ex);
            timer.Step("Failed to perform routine folder cleanup, reason: " + ex.Message);
        }
        finally
        {
            timer.Step("Done");
        }
    }

    private static bool IsSuitableForCleanup(FileInfo fileInfo, IClock clock, TimeSpan ttl)
    {
        if (!fileInfo.Exists || fileInfo.IsReadOnly || (ttl <= TimeSpan.Zero))
        {
            return false;
        }
        // Missing or read-only files are kept. Age is the current UTC time minus the last write
        // time, and the test is strict: with a ttl of 7 days, a file written 8 days ago qualifies,
        // but one written exactly 7 days ago does not.
        var fileAge = clock.UtcNow - fileInfo.LastWriteTimeUtc;
        return fileAge > ttl;
    }
    
    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => directories;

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

    /// <summary>
    /// Adds the directory and returns a handle whose disposal removes it again; each change alters
    /// the count and so restarts the timer pipeline.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding {directoryInfo} to list: {directoriesSource.Items.DumpToString()}");
        }

        directoriesSource.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing {directoryInfo} from list: {directoriesSource.Items.DumpToString()}");
            }
            directoriesSource.Remove(directoryInfo);
        });
    }
}
