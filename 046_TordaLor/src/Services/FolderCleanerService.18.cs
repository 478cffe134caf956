/*
 * Deletes files older than a configurable age from a set of registered directories on a timer.
 * AddDirectory puts a directory into a SourceList, and disposing the handle it returns takes the
 * directory out again. The list is mirrored into TargetDirectories. The constructor rebuilds the
 * timer whenever either time setting or the directory count changes. Each tick passes a copy of
 * the list to the static Cleanup, which walks each directory recursively and asks IsOutdated about
 * every file.
 */
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private readonly SourceList<DirectoryInfo> allDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;

    private TimeSpan? cleanupTimeout;
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    public FolderCleanerService(IClock clock)
    {
        // Bind keeps targetDirectories in step with allDirectories. The subscription is added to
        // Anchors so that it ends when the service is disposed.
        allDirectories.Connect().Bind(out targetDirectories).Subscribe().AddTo(Anchors);
        // WhenAnyValue emits the current values on subscription, so the first timer decision
        // happens at construction. Switch drops the previous timer every time a new decision
        // arrives, so a settings change never leaves an old timer running.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(allDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled) {Log.Debug($"Trigger updated, cleanupTimeout: {CleanupTimeout}, clearFilesAfter: {FileTimeToLive}, directoriesCount: {allDirectories.Count}");}
                var ttl = FileTimeToLive;
                // A timer is built only when the timeout, the TTL and the directory count are all
                // positive. For example, a timeout of 1h with a null TTL gives Never, because the
                // lifted comparison null > Zero is false, so no cleanup ever fires.
                return CleanupTimeout is {} v && v > TimeSpan.Zero && ttl > TimeSpan.Zero && allDirectories.Count > 0 ? Observables.BlockingTimer(v, "CleanupTimeout") : Observable.Never<long>();
            })
            .Switch()
            .Subscribe(() => Cleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, allDirectories.Items.ToArray())).AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // The equality check keeps an unchanged assignment from raising PropertyChanged, which
            // would otherwise rebuild the cleanup timer.
            if (EqualityComparer<TimeSpan?>.Default.Equals(FileTimeToLive, value)) {return;}
                
            fileTimeToLive = value;
            RaisePropertyChanged();
        }
    }

    public TimeSpan? CleanupTimeout
    {
        get => cleanupTimeout;
        set
        {
            if (EqualityComparer<TimeSpan?>.Default.Equals(CleanupTimeout, value)) {return;}

            cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Failures are caught per file and per directory and only logged, so one locked file or
    /// unreadable folder does not stop the remaining work. The finally step always closes the
    /// benchmark log.
    /// </summary>
    private static void Cleanup(IClock clock, TimeSpan ttl, DirectoryInfo[] directoriesToClear)
    {
        using var timer = new BenchmarkTimer($"Triggered cleanup of tmp folders with file ttl: {ttl}", Log);
        try
        {
            // The constructor's gate already requires a positive TTL, but this call can still
            // receive any value.
            if (ttl <= TimeSpan.Zero)
            {
                timer.Step($"File ttl was {ttl}, skipping cleanup");
                return;
            }
            timer.Step($"Clearing folders {ttl.TotalDays:F1}d ago: {directoriesToClear.DumpToString()}");
            foreach (var directoryInfo in directoriesToClear)
            {
                timer.Step($"Processing folder {directoryInfo}");
                try
                {
                    // Refresh discards cached state, so Exists reflects the disk at cleanup time
                    // rather than when the directory was registered.
                    directoryInfo.Refresh();
                    if (directoryInfo is not {Exists: true})
                    {
                        timer.Step($"{directoryInfo} DOES NOT EXIST");
                        continue;
                    }
                    // The file list is materialised before any deletion, so deleting files cannot
                    // disturb the enumeration.
                    var allFiles = directoryInfo.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var filesToDelete = allFiles.Where(f => IsOutdated(f, clock, ttl)).ToArray();
                    var sizeToDelete = 0L;
                    for (var fileIndex = 0; fileIndex < filesToDelete.Length; fileIndex++)
                    {
                        var fileInfo = filesToDelete[fileIndex];
                        try
                        {
                            // Length is read before Delete, and sizeToDelete only grows once the
                            // delete has succeeded.
                            var length = fileInfo.Length;
                            timer.Step($"Deleting file in outdated folder {directoryInfo} {fileInfo.Name}: {length}");
                            fileInfo.Delete();
                            sizeToDelete += length;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to delete file: {fileInfo.Name}", ex);
                            timer.Step($"Failed to delete file in outdated folder {directoryInfo}: {fileInfo.Name}, error: {ex.Message}");
                        }
                    }
                    timer.Step($"Finished cleanup of {directoryInfo} (deleted {sizeToDelete}, filter {filesToDelete.Length}/{allFiles.Length} files)");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Error processing folder {directoryInfo}", ex);
                    timer.Step($"Error processing folder {directoryInfo}: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Unhandled exception during clean-up", ex);
            timer.Step("Clearing temporary folders, exception: " + ex.Message);
        }
        finally
        {
            timer.Step("Finished clearing temporary folders");
        }
    }
        
    private static bool IsOutdated(FileInfo fileInfo, IClock clock, TimeSpan fileTimeToLive)
    {
        // Missing and read-only files are never reported as outdated, so they are never deleted.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        // For example, with a TTL of 7 days and a file last written 8 days ago, 8d > 7d, so the
        // file is outdated; a file written exactly 7 days ago is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > fileTimeToLive;
    }
        
    /// <summary>
    /// Each call adds one entry, and disposing the returned handle removes it. Both changes alter
    /// the count, which re-evaluates the timer.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled) {Log.Debug($"Scheduled clean-up for {directoryInfo} (total: {allDirectories.Items.DumpToString()})");}
        allDirectories.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) {Log.Debug($"Removed clean-up for {directoryInfo} (total: {allDirectories.Items.DumpToString()})");}
            allDirectories.Remove(directoryInfo);
        });
    }
}
