/*
 * Deletes files older than a time-to-live from a set of registered directories whenever a timer
 * fires. Directories come in through AddDirectory, which returns a disposable that takes them out
 * again; they live in a SourceList that is mirrored into a read-only bound collection. Any change
 * to FileTimeToLive, CleanupTimeout or the directory count rebuilds the timer, and Switch drops
 * the previous one. Each tick takes a snapshot of the directory list, walks every file recursively
 * and deletes those whose last write is older than the time-to-live.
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

    /// <summary>
    /// Mutable source of the directories; targetDirectories is its bound, read-only view.
    /// </summary>
    private readonly SourceList<DirectoryInfo> directories;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService([NotNull] IClock clock)
    {
        directories = new SourceList<DirectoryInfo>();
        // Stored in Anchors so the bound collection keeps tracking the source until the service is
        // disposed.
        directories.Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        this
            .WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(directories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"[{nameof(FolderCleanerService)}] Rescheduling cleanup task, timeout: {CleanupTimeout}, TTL: {FileTimeToLive}, total directories to clean: {directories.Count}");
                }

                // The comparisons are negated so that a null value also disables cleanup, because
                // a lifted comparison with null is false. For example, a null CleanupTimeout gives
                // !false, which is true, so Never is returned and no timer runs.
                if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || directories.Count <= 0)
                {
                    return Observable.Never<long>();
                }
                    
                // The Guid gives each rebuilt timer a distinct name.
                return Observables.BlockingTimer(CleanupTimeout.Value, $@"{nameof(FolderCleanerService)}-{Guid.NewGuid()}");
            })
            .Switch()
            .Subscribe(() => EnforceTimeToLive(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal values avoids raising PropertyChanged, and with it a needless rebuild
            // of the timer.
            if (Nullable.Equals(FileTimeToLive, value))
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
            if (Nullable.Equals(CleanupTimeout, value))
            {
                return;
            }
            cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Each disposal of the returned object removes this directory once, so a directory added twice
    /// stays listed until both handles are disposed.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory {directory} to cleanup list, all directories: {directories.Items.DumpToString()}");
        }

        directories.Add(directory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory {directory} from cleanup list, all directories: {directories.Items.DumpToString()}");
            }

            directories.Remove(directory);
        });
    }

    private static void EnforceTimeToLive(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Enforcing timeout for all directories with {nameof(fileTimeToLive)}={fileTimeToLive}", Log);
        try
        {
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                timer.Step($"Directory time cleanup is disabled (because {nameof(fileTimeToLive)}={fileTimeToLive})");
                return;
            }
            timer.Step($"Cleaning up directories that expire with {nameof(fileTimeToLive)}={fileTimeToLive.TotalDays:c}:\n\t{directories.DumpToString()}");

            for (var index = 0; index < directories.Length; index++)
            {
                var directory = directories[index];
                timer.Step($"Processing directory {directory}");

                try
                {
                    // Refresh discards cached state so that Exists reflects the disk at the time
                    // of the pass.
                    directory.Refresh();

                    if (!directory.Exists)
                    {
                        timer.Step($"\tDirectory {directory} doesn't exist");
                        continue;
                    }

                    // The files are put into an array before any deletion, so removing files does
                    // not disturb the enumeration, and the total is available for the summary
                    // step.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToProcess = allFiles.Where(x => EnforceTimeToLive(x, clock, fileTimeToLive)).ToArray();
                    var freedSize = 0L;
                    for (var fileIndex = 0; fileIndex < filesToProcess.Length; fileIndex++)
                    {
                        var file = filesToProcess[fileIndex];
                        try
                        {
                            // The length is read before Delete so that freedSize counts only files
                            // that were actually removed.
                            var length = file.Length;
                            file.Delete();
                            freedSize += length;
                            timer.Step($"\tDirectory {directory} - removed '{file.Name}', size: {length}");
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"[{nameof(FolderCleanerService)}] Failed to delete file {file.Name}", e);
                            timer.Step($"\tDirectory {directory} - failed to remove '{file.Name}': {e.Message}");
                        }
                    }

                    timer.Step($"Directory {directory} - removed {freedSize} bytes ({filesToProcess.Length}/{allFiles.Length} files removed)");
                }
                catch (Exception ex)
                { 
                    Log.Warn($"Failed to refresh directory {directory}", ex);
                    timer.Step($"Failed to refresh directory {directory}: {ex.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Failed to enforce time to live for directories", e);
            timer.Step("Failed to enforce time to live for directories: " + e.Message);
        }
        finally
        {
            timer.Step($"Enforced timeout for {directories.Length} directories");
        }
    }

    /// <summary>
    /// A file qualifies when its age is strictly greater than the time-to-live. With a 7-day value,
    /// a file last written 10 days ago is deleted, while one exactly 7 days old is kept. Read-only
    /// and missing files are never selected.
    /// </summary>
    private static bool EnforceTimeToLive(FileInfo fileInfo, IClock clock, TimeSpan fileTimeToLive)
    {
        if (!fileInfo.Exists || fileInfo.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        return (clock.UtcNow - fileInfo.LastWriteTimeUtc) > fileTimeToLive;
    }
}
