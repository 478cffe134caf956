/*
 * Deletes files older than a time-to-live from a set of registered directories on a repeating
 * schedule. Directories are held in a DynamicData source list that callers fill through
 * AddDirectory and empty by disposing the returned handle. Any change to the TTL, the cleanup
 * interval or the directory count rebuilds the schedule, and each timer tick runs DoCleanup over a
 * snapshot of the current directories. Each timer tick reads the TTL and directory list afresh
 * rather than capturing them when the schedule was built.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PropertyBinder;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleaner).PrepareLogger();
    private readonly SourceList<DirectoryInfo> targetDirectoriesEditor = new SourceList<DirectoryInfo>();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTTL;
    private TimeSpan? cleanupTimeout;

    public FolderCleaner(IClock clock)
    {
        // The bound read-only view must be created before the scheduling pipeline below, which
        // reads the same editor.
        targetDirectoriesEditor
            .Connect()
            .Bind(out var readOnlyObservable)
            .Subscribe().AddTo(Anchors);
        targetDirectories = readOnlyObservable;
        
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectoriesEditor.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[FolderCleaner] Updated parameters: Timeout:{CleanupTimeout}, TTL:{FileTimeToLive}, Dirs to clean: {targetDirectoriesEditor.Count}");
                }
                // Any missing or non-positive setting, or an empty list, yields a stream that
                // never ticks, so cleanup pauses until all three are valid again.
                if (CleanupTimeout == null || CleanupTimeout <= TimeSpan.Zero || FileTimeToLive == null || FileTimeToLive <= TimeSpan.Zero || targetDirectoriesEditor.Count <= 0)
                {
                    return Observable.Never<long>();
                }
                return Observables.BlockingTimer(CleanupTimeout.Value);
            })
            .Switch()
            .Subscribe(() =>
            {
                // Items are copied to an array so the sweep works on a fixed list even if
                // directories are added or removed mid-run.
                DoCleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesEditor.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    { 
        get => fileTTL; 
        set
        {
            // Skipping equal values avoids a property notification that would needlessly restart
            // the timer through Switch.
            if (Equals(FileTimeToLive, value))
            {
                return;
            }
            fileTTL = value;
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
    /// Each call adds one entry and the handle removes that directory when disposed; registering
    /// the same directory twice adds it twice.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Registering directory for cleanup: {directory}, current items: {targetDirectoriesEditor.Items.DumpToString()}");   
        }
        targetDirectoriesEditor.Add(directory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory from cleanup list: {directory}, current items: {targetDirectoriesEditor.Items.DumpToString()}");   
            }
            targetDirectoriesEditor.Remove(directory);
        });
    }
    
    /// <summary>
    /// Failures are contained at three levels: a bad file is logged and the loop moves on, a bad
    /// directory skips only that directory, and anything else ends the run; the final step is
    /// always logged.
    /// </summary>
    private static void DoCleanup(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directoriesToClean)
    {
        using var timer = new BenchmarkTimer($"[FolderCleaner] Folder clean up, TTL: {fileTimeToLive}", Log);
        try
        {
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                timer.Step($"TTL value is set to {fileTimeToLive}");
                return;
            }
            
            timer.Step($"Total TTL: {fileTimeToLive.TotalDays:F1} days, directories to clean: {directoriesToClean.DumpToString()}");
            foreach (var directory in directoriesToClean)
            {
                timer.Step($"Processing directory [{directory}]");
                try
                {
                    // DirectoryInfo caches its state, so it is refreshed to see whether the
                    // directory was removed since it was registered.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        timer.Step($"Directory [{directory}] no longer exists, skipping");
                        continue;
                    }

                    // Listing is materialised before any deletion so the enumeration is not
                    // disturbed by removed files, and its count feeds the summary.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToDelete = allFiles                    
                        .Where(x => CanBeDeleted(x, clock, fileTimeToLive))
                        .ToArray();
                    long totalFreed = 0;
                    for (var index = 0; index < filesToDelete.Length; index++)
                    {
                        var file = filesToDelete[index];
                        try
                        {
                            // Size is read before deleting, and only added to the total once the
                            // delete succeeds.
                            var size = file.Length;
                            timer.Step($"Deleting {directory}: {file.Name} ({size} bytes)");
                            file.Delete();
                            totalFreed += size;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn("Failed to clean file: " + file.Name, ex);
                            timer.Step($"Failed to clean up {directory}, file {file.Name}, error: {ex.Message}");
                        }
                    }

                    timer.Step($"Done with {directory}, total bytes freed: {totalFreed} ({filesToDelete.Length} files deleted from total {allFiles.Length} files)");

                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to clean {directory}", e);
                    timer.Step($"Failed to clean {directory}: {e.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to execute cleanup procedure", ex);
            timer.Step("Failed to clean with error: " + ex.Message);
        }
        finally
        {
            timer.Step("Done with cleanup");
        }
    }

    private static bool CanBeDeleted(FileInfo file, IClock clock, TimeSpan fileTimeToLive)
    {
        // Age is compared strictly: with a 7-day TTL a file last written 8 days ago is deleted,
        // one written exactly 7 days ago is kept; read-only files are never selected.
        return file.Exists && !file.IsReadOnly && fileTimeToLive > TimeSpan.Zero && clock.UtcNow - file.LastWriteTimeUtc > fileTimeToLive;
    }
}
