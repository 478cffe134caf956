/*
 * Deletes files from a set of registered directories once their last write time is older than a
 * configured age. The constructor merges changes to the two TimeSpan settings with changes in the
 * directory count. On each change it switches to a fresh timer built from CleanupTimeout, or to a
 * sequence that never fires when a setting is missing or non-positive, or when no directories are
 * registered. Each tick passes a snapshot of the directory list to the sweep. Callers register a
 * directory with AddDirectory and unregister it by disposing the returned handle.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using TordaLor.Logging;
using System.Reactive.Disposables;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    /// <summary>
    /// Single list behind both the timer pipeline and TargetDirectories; a change in its count
    /// re-evaluates the schedule.
    /// </summary>
    private readonly SourceList<DirectoryInfo> directories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(directories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                Log.Debug($"Options are updated. Timeout: {CleanupTimeout}, TTL: {FileTimeToLive}, directories: {directories.Count}");
                // Example: TTL null, or CleanupTimeout zero, or no directories all yield Never, so
                // no sweep runs until every condition holds again.
                if (CleanupTimeout is not {} timeout || timeout <= TimeSpan.Zero || FileTimeToLive is not {} ttl || ttl <= TimeSpan.Zero || directories.Count <= 0)
                {
                    return Observable.Never<long>();
                }
                // Switch disposes the previous inner sequence, so only the timer for the latest
                // settings produces ticks; each tick copies Items to an array so the sweep sees a
                // stable list.
                return Observables.BlockingTimer(CleanupTimeout.Value, nameof(FolderCleanerService));
            })
            .Switch()
            .Subscribe(() =>TryCleanDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray()))
            .AddTo(Anchors);
        
        // Bind exposes the source list as a read-only observable collection; adding the
        // subscription to Anchors keeps it alive as long as the service.
        directories.Connect().Bind(out var boundDirectories).Subscribe().AddTo(Anchors);
        targetDirectories = boundDirectories;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal values avoids a change notification that would rebuild the timer for
            // the same settings.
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
    /// Sweeps each directory recursively and deletes files that IsTargetFile accepts. Failures are
    /// caught per file, per directory and overall, so one bad entry does not stop the rest.
    /// </summary>
    private static void TryCleanDirectories(IClock clock, TimeSpan threshold, [NotNull] [ItemNotNull] DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Cleaning directories by TTL {threshold}", Log, nameof(FolderCleanerService));
        try
        {
            // A non-positive threshold returns here without enumerating or deleting anything; the
            // finally step still logs completion.
            if (threshold <= TimeSpan.Zero) // very simple check to avoid recursing every file and check its' TTL
            {
                timer.Step($"File TTL is zero, removing everything from configured directories, TTL {threshold}");
                return;
            }

            timer.Step($"Finding all files in target directories older than {threshold.TotalDays:F0} days, directories:\n{directories.DumpToString()}");

            for (var index = 0; index < directories.Length; index++)
            {
                var dir = directories[index];
                timer.Step($"Handling directory {dir})");
                try
                {
                    // Refresh re-reads the file system, so Exists reflects a directory removed
                    // since the DirectoryInfo was created.
                    dir.Refresh();
                    if (!dir.Exists)
                    {
                        timer.Step($"Directory {dir} doesn't exist, skipping");
                        continue;
                    }

                    // The recursive listing is fully materialized before any deletion, and its
                    // length is reported as the total in the summary step.
                    var allFiles = dir.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToRemove = allFiles
                        .Where(x => IsTargetFile(x, clock, threshold))
                        .ToArray();

                    var removedSize = 0L;
                    for (var fileIndex = 0; fileIndex < filesToRemove.Length; fileIndex++)
                    {
                        var file = filesToRemove[fileIndex];
                        try
                        {
                            // Length is read before Delete; if reading it throws, nothing is added
                            // to removedSize.
                            var fileSize = file.Length;
                            timer.Step($"Cleaning dir {dir}, deleting {file.Name} ({fileSize} bytes)");
                            removedSize += fileSize;
                            file.Delete();
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to delete file {file.Name}", e);
                            timer.Step($"Cleaning dir {dir}, failed to delete file {file.Name}, error: {e.Message}");
                        }
                    }
                    timer.Step($"Cleaning dir {dir}, done: {removedSize} bytes removed, {filesToRemove.Length} / {allFiles.Length} files");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to clean directory {dir}", e);
                    timer.Step($"Cleaning dir {dir}, error: {e.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Unexpected exception while cleaning directories, ignoring", ex);
            timer.Step("Cleaning directories, unexpected exception, error: " + ex.Message);
        }
        finally
        {
            timer.Step("Cleaning done");
        }
    }
    
    private static bool IsTargetFile(FileInfo fileInfo, IClock clock, TimeSpan ttl)
    {
        // Missing and read-only files are never selected.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || ttl <= TimeSpan.Zero)
        {
            return false;
        }

        // The comparison is strict. Example: TTL 7 days and a last write 10 days ago gives 10 > 7,
        // so the file is deleted; exactly 7 days old is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > ttl;
    }

    /// <summary>
    /// Adding the same DirectoryInfo twice stores two entries; each returned handle removes one
    /// matching entry when disposed.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        Log.Debug(()=>$"Adding directory to watchlist: {directoryInfo}, directories: {directories.Items.DumpToString()}");

        directories.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            Log.Debug(()=>$"Removing directory from watchlist: {directoryInfo}, directories: {directories.Items.DumpToString()}");
            directories.Remove(directoryInfo);
        });
    }
}
