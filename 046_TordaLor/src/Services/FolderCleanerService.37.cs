/*
 * Deletes old files from a set of registered directories on a repeating schedule. Callers register
 * folders with AddDirectory and set FileTimeToLive and CleanupTimeout. The constructor merges
 * changes to those two settings and to the directory count into one trigger. Each trigger replaces
 * any running timer with a new one, or with no timer when cleanup is switched off. When the timer
 * fires, Cleanup takes a snapshot of the directories and deletes every file older than the
 * time-to-live.
 */
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    private readonly SourceList<DirectoryInfo> targetDirectoriesList;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        targetDirectoriesList = new SourceList<DirectoryInfo>();
        // Binds the source list into the read-only collection exposed as TargetDirectories, so
        // consumers see added and removed folders. The subscription is tied to Anchors.
        targetDirectoriesList
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectoriesList.Connect().CountChanged().ToUnit())
            .Do(unit =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[FolderCleanerService] Checking blocking timer (timeout={CleanupTimeout}, ttl={FileTimeToLive}), directories count:{targetDirectoriesList.Count}");
                }
            })
            .Select(unit =>
            {
                // A null setting fails the comparison, so a missing timeout or time-to-live turns
                // cleanup off. For example, CleanupTimeout = null makes `null > Zero` false, which
                // returns Never. A zero or negative value, or an empty directory list, does the
                // same.
                if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectoriesList.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                var result = Observables.BlockingTimer(CleanupTimeout.Value, "FolderCleanup");
                return result;
            })
            .Switch()
            .Subscribe(
                () =>
                {
                    // The setting is read again when the timer fires. If it is null by then,
                    // MaxValue means no file's age can exceed it.
                    var ttl = FileTimeToLive ?? TimeSpan.MaxValue;
                    // ToArray takes a copy of the directories, so adding or removing a directory
                    // during cleanup does not change the loop.
                    Cleanup(clock, ttl, targetDirectoriesList.Items.ToArray());
                })
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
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
    /// Returns a handle whose disposal removes the folder again. That removal also restarts or
    /// stops the timer through the count trigger.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo folder)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory({folder}) to {targetDirectoriesList.Items.DumpToString()}");
        }
        targetDirectoriesList.Add(folder);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory({folder}) from {targetDirectoriesList.Items.DumpToString()}");
            }
            targetDirectoriesList.Remove(folder);
        });
    }

    /// <summary>
    /// Three nested try blocks limit the damage from errors. A file that fails to delete skips only
    /// that file, and a directory that fails skips only that directory. Any other failure is
    /// logged, and the finally step still records the end.
    /// </summary>
    private static void Cleanup(IClock clock,
        TimeSpan ttl,
        DirectoryInfo[] directories)
    {
        using var benchmark = new BenchmarkTimer($"Cleaning up directories (ttl={ttl})", Log);
        try
        {
            if (ttl <= TimeSpan.Zero)
            {
                benchmark.Step($"Target ttl is ${ttl} , skipping");
                return;
            }

            benchmark.Step($"ttl is {ttl.TotalDays} days - processing {directories.DumpToString()}");
            for (var index = 0; index < directories.Length; index++)
            {
                var directory = directories[index];
                benchmark.Step($"Processing directory '{directory}'");
                try
                {
                    // DirectoryInfo holds on to its Exists value, so Refresh reads the current
                    // state of the disk before the check.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        benchmark.Step($"Directory `{directory}` does not exists, skipping");
                        continue;
                    }

                    var initialFiles = directory.EnumerateFiles("*", System.IO.SearchOption.AllDirectories).ToArray();
                    var fileInfos = initialFiles.Where(file => SelectFile(file, clock, ttl)).ToArray();
                    var directorySize = 0L;
                    for (var idx = 0; idx < fileInfos.Length; idx++)
                    {
                        var fileInfo = fileInfos[idx];
                        try
                        {
                            var fileSize = fileInfo.Length;
                            fileInfo.Delete();
                            benchmark.Step($"Directory `{directory}` - deleted {fileInfo.Name} ({fileSize}b)");
                            // The size total counts only files that were actually deleted, because
                            // a failed Delete jumps to the catch before this line.
                            directorySize += fileSize;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to delete foloder {fileInfo.Name}", ex);
                            benchmark.Step($"Directory `{directory}` Failed to delete foloder {fileInfo.Name}. {ex.Message}");
                        }
                    }
                    benchmark.Step($"Directory `{directory}` totalsize:{directorySize}B, deleted {fileInfos.Length}/{initialFiles.Length} files");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to clean-up folder:`{directory}`", ex);
                    benchmark.Step($"Failed to process directory `{directory}`. {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to execute cleanup", ex);
            benchmark.Step($"Failed to run cleanup procedure: {ex.Message}");
        }
        finally
        {
            benchmark.Step("Finished cleanup");
        }
    }

    private static bool SelectFile(FileInfo fileInfo, IClock clock, TimeSpan ttl)
    {
        if (!fileInfo.Exists || fileInfo.IsReadOnly || ttl <= TimeSpan.Zero)
        {
            return false;
        }

        // The age is the clock's current UTC time minus the file's last write time. For example,
        // with ttl = 7 days, a file last written 10 days ago gives 10 > 7 and is deleted. A file
        // written exactly 7 days ago is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > ttl;
    }
}
