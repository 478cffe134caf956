/*
 * Deletes files that have not been written to for longer than a set lifetime, under a changing set
 * of registered directories, on a repeating schedule. The constructor builds a reactive pipeline.
 * Any change to FileTimeToLive, CleanupTimeout or the number of directories rebuilds the trigger.
 * Switch drops the previous timer, so only the latest settings drive cleanup. While the timeout or
 * lifetime is missing or not positive, or no directory is registered, the trigger is an observable
 * that never fires. Otherwise each timer tick passes a copy of the directory list to
 * CleanupDirectories.
 */
using System.Collections.ObjectModel;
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
    
    /// <summary>
    /// Mutable source of the registered directories; AddDirectory and the handles it returns add
    /// and remove entries.
    /// </summary>
    private readonly SourceList<DirectoryInfo> targetDirectories = new();
    /// <summary>
    /// Read-only view kept in sync by the Bind subscription in the constructor and exposed as
    /// TargetDirectories.
    /// </summary>
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesSnapshot;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        targetDirectories
            .Connect()
            .Bind(out targetDirectoriesSnapshot)
            .Subscribe()
            .AddTo(Anchors);
        
        // The Select step runs again on every property or count change, and Switch replaces the
        // previous inner observable with the one it returns.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Resolving next trigger: {CleanupTimeout}, file time to live: {FileTimeToLive}, target dirs: {targetDirectories.Count}");
                }
                if (CleanupTimeout == null || CleanupTimeout <= TimeSpan.Zero)
                {
                    return Observable.Never<long>();
                }

                var fileTimeToLiveValue = FileTimeToLive;
                if (fileTimeToLiveValue == null || fileTimeToLiveValue <= TimeSpan.Zero)
                {
                    return Observable.Never<long>();
                }

                if (targetDirectories.Count <= 0)
                {
                    return Observable.Never<long>();
                }
                
                return Observables.BlockingTimer(CleanupTimeout.Value, nameof(FolderCleanerService));
            })
            .Switch()
            .Subscribe(() =>
            {
                // The list is copied with ToArray before cleanup runs. If FileTimeToLive is null
                // at tick time, TimeSpan.MaxValue is used, and no file age can exceed that.
                CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    /// <summary>
    /// Walks each directory recursively and deletes outdated files, logging every step through the
    /// benchmark timer. Each file and each directory has its own try block, so one failure is
    /// logged and the walk moves on.
    /// </summary>
    private static void CleanupDirectories(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Cleaning up directories, fileTimeToLive: {fileTimeToLive}", Log);
        try
        {
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                timer.Step($"Cleanup is not enabled - invalid file lifetime: {fileTimeToLive}");
                return;
            }

            timer.Step($"Files older than {fileTimeToLive.TotalDays} days will be deleted inside the folders: {directories.DumpToString()}");
            
            foreach (var directory in directories)
            {
                timer.Step($"Directory: {directory}, starting cleanup");
                try
                {
                    // Refresh re-reads the directory from disk, so a path removed since
                    // registration is caught by the Exists check.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        timer.Step($"Skipping directory {directory}: the path doesn't exist");
                        continue;
                    }
                    
                    // The file list is built before any deletion starts, so deleting files does
                    // not affect the enumeration.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesOlderThan = allFiles
                        .Where(x => IsFileOutdated(x, clock, fileTimeToLive))
                        .ToArray();
                       
                    var deletedBytes = 0L;
                    for (var index = 0; index < filesOlderThan.Length; index++)
                    {
                        var fileInfo = filesOlderThan[index];
                        try
                        {
                            // The size is read before Delete but added to the total only after
                            // Delete returns. For example, if three outdated files are 10, 20 and
                            // 30 bytes and the 20-byte delete throws, the total is 40.
                            var length = fileInfo.Length;
                            fileInfo.Delete();
                            deletedBytes += length;
                            
                            timer.Step($"Directory: {directory}, file {fileInfo.Name} of {length} bytes has been deleted");
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to delete file: {fileInfo.Name}", ex);
                            timer.Step($"Directory: {directory}, failed to delete file: {fileInfo.Name}, error: {ex.Message}");
                        }
                    }
                    
                    timer.Step($"Directory: {directory}, deleted {deletedBytes} bytes, outdated {filesOlderThan.Length}, excluding skipped {allFiles.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to perform cleanup for directory: {directory}", ex);
                    timer.Step($"Directory: {directory}, failed to perform cleanup, error: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to perform cleanup for directories", ex);

            timer.Step($"Deletion process has failed: {ex.Message}");
        }
        finally
        {
            timer.Step("Deletion process has finished");
        }
    }

    /// <summary>
    /// A file counts as outdated only if it exists, is not read-only and its age is strictly
    /// greater than the lifetime. With a 7-day lifetime, a file last written 10 days ago qualifies,
    /// and one written exactly 7 days ago does not.
    /// </summary>
    private static bool IsFileOutdated(FileInfo file, IClock clock, TimeSpan fileTimeToLive)
    {
        return file.Exists && !file.IsReadOnly && fileTimeToLive > TimeSpan.Zero && clock.UtcNow - file.LastWriteTimeUtc > fileTimeToLive;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesSnapshot;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Returning early when the value is unchanged avoids raising PropertyChanged, which
            // would rebuild the cleanup timer.
            if (Equals(FileTimeToLive, value))
            {
                return;
            }
            this.fileTimeToLive = value;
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
            this.cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Registers a directory and returns a handle whose disposal removes it again. Each add or
    /// remove changes the count, which re-evaluates the trigger. The list accepts duplicates, and
    /// each handle calls Remove once.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory {directory} to target: {targetDirectories.Items.DumpToString()}");
        }
        targetDirectories.Add(directory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory {directory} from target: {targetDirectories.Items.DumpToString()}");
            }

            targetDirectories.Remove(directory);
        });
    }
}
