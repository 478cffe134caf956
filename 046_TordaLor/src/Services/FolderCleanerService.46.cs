/*
 * Deletes files older than a time-to-live from a changing set of registered directories, on a
 * schedule. Callers register a directory with AddDirectory and unregister it by disposing the
 * handle it returns, and TargetDirectories exposes the current set read-only. The constructor
 * builds one pipeline: any change to FileTimeToLive, CleanupTimeout or the directory count picks
 * either a timer or a never-firing observable. Switch then drops the previously picked one. Each
 * timer emission runs the static cleanup over a snapshot array of the directories, so later
 * additions or removals do not affect a pass already running.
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

    /// <summary>
    /// Mutable backing list for TargetDirectories; Add does not check for duplicates.
    /// </summary>
    private readonly SourceList<DirectoryInfo> directories;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        directories = new SourceList<DirectoryInfo>();
        directories.Connect()
            .Bind(out var readOnly)
            .Subscribe()
            .AddTo(Anchors);

        // Any setting or count change re-evaluates the schedule, and Switch unsubscribes the prior
        // timer, so the timing restarts from each change.
        Observable
            .Merge(
                this
                    .WhenAnyValue(_ => _.FileTimeToLive, _ => _.CleanupTimeout).ToUnit(),
                directories.Connect().CountChanged().ToUnit()
            )
            .Select(_ =>
            {
                if (FolderCleanerService.Log.IsDebugEnabled)
                {
                    FolderCleanerService.Log.Debug($"Refresh timer event: {CleanupTimeout}, TTL: {FileTimeToLive}, Directories count: {directories.Count}");
                }

                var cleanupTimeout = CleanupTimeout;
                // Lifted comparisons with a null TimeSpan are false, so a null timeout or TTL
                // disables cleanup just as zero or negative values do. For example, CleanupTimeout
                // = null yields Never.
                if (cleanupTimeout > TimeSpan.Zero && FileTimeToLive > TimeSpan.Zero && directories.Count > 0)
                {
                    return Observables.BlockingTimer(cleanupTimeout.Value);
                }

                // Nothing fires until the next setting or directory count change produces a new
                // inner observable.
                return Observable.Never<long>();
            })
            .Switch()
            .Subscribe(() => FolderCleanerService.CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray()))
            .AddTo(Anchors);

        // Bound from the same list in the first subscription, which stays alive through Anchors.
        TargetDirectories = readOnly;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories { get; }

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal values avoids a property notification, which would otherwise restart
            // the cleanup timer.
            if (Nullable.Equals(FileTimeToLive, value))
            {
                return;
            }

            fileTimeToLive = value;
            RaisePropertyChanged(nameof(FileTimeToLive));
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
            RaisePropertyChanged(nameof(CleanupTimeout));
        }
    }

    /// <summary>
    /// Adding raises CountChanged, which can start the timer. Disposing the returned handle removes
    /// the same DirectoryInfo instance.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (FolderCleanerService.Log.IsDebugEnabled)
        {
            FolderCleanerService.Log.Debug($"Adding directory {directoryInfo}, now directories count: {directories.Items.DumpToString()}");
        }
        directories.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (FolderCleanerService.Log.IsDebugEnabled)
            {
                FolderCleanerService.Log.Debug($"Removing directory {directoryInfo}, now directories count: {directories.Items.DumpToString()}");
            }
            directories.Remove(directoryInfo);
        });
    }

    /// <summary>
    /// Failures are caught at three levels: per file, per directory and for the whole pass. Each is
    /// logged as a warning, so one bad file or directory does not stop the rest.
    /// </summary>
    private static void CleanupDirectories(IClock clock, TimeSpan timeToLive, DirectoryInfo[] targetDirectories)
    {
        using var benchmark = new BenchmarkTimer($"Clean temporary folders (TTL: {timeToLive})", FolderCleanerService.Log);
        try
        {
            // A null TTL reaches here as TimeSpan.MaxValue, so this branch only handles zero or
            // negative values.
            if (timeToLive <= TimeSpan.Zero)
            {
                benchmark.Step($"Cleanup is disabled {timeToLive}");
                return;
            }
            benchmark.Step($"Refreshing directories (force timeout: {timeToLive.TotalDays:##.##} days), {targetDirectories.DumpToString()}");
            for (var index = 0; index < targetDirectories.Length; index++)
            {
                var directoryInfo = targetDirectories[index];
                benchmark.Step($"Processing {directoryInfo}");
                try
                {
                    // DirectoryInfo caches its state, so Refresh is needed for Exists to reflect
                    // the current disk.
                    directoryInfo.Refresh();
                    if (!directoryInfo.Exists)
                    {
                        benchmark.Step($"Destination directory {directoryInfo} doesn't exist");
                        continue;
                    }

                    // The recursive listing is materialized before any deletion, so the final
                    // summary reports the count seen at the start of the pass.
                    var allFiles = directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var outdatedFiles = allFiles.Where(file => FolderCleanerService.IsFileExpired(file, clock, timeToLive)).ToArray();
                    var files = outdatedFiles;
                    long filesSize = 0;
                    for (var i = 0; i < files.Length; i++)
                    {
                        var fileInfo = files[i];
                        try
                        {
                            // The length is read before Delete because it cannot be read after the
                            // file is gone. It is added to filesSize before Delete is attempted.
                            var fileSize = fileInfo.Length;
                            benchmark.Step($"Processing {directoryInfo}, deleting file {fileInfo.Name}, length {fileSize}");
                            filesSize += fileSize;
                            fileInfo.Delete();
                        }
                        catch (Exception e)
                        {
                            FolderCleanerService.Log.Warn($"Failed to delete file: {fileInfo.Name}", e);
                            benchmark.Step($"Processing {directoryInfo}, failed to delete file {fileInfo.Name}, reason: {e.Message}");
                        }
                    }
                    benchmark.Step($"Processing {directoryInfo}, removed {filesSize} bytes in {outdatedFiles.Length} files (of {allFiles.Length})");
                }
                catch (Exception ex)
                {
                    FolderCleanerService.Log.Warn($"Failed to process directory {directoryInfo}", ex);
                    benchmark.Step($"Directory processing FAILED {directoryInfo}: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            FolderCleanerService.Log.Warn("Failed to cleanup files", ex);
            benchmark.Step($"Cleanup FAILED: {ex.Message}");
        }
        finally
        {
            benchmark.Step("Cleanup complete");
        }
    }

    /// <summary>
    /// Files that are missing or read-only, and any non-positive TTL, are never treated as expired.
    /// With a TTL of 7 days, a file last written 8 days ago gives 8 &gt; 7, so it is expired, while
    /// one written exactly 7 days ago is kept.
    /// </summary>
    private static bool IsFileExpired(FileInfo file, IClock clock, TimeSpan timeToLive)
    {
        if (!file.Exists || file.IsReadOnly || timeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        var timeSpan = clock.UtcNow - file.LastWriteTimeUtc;
        return timeSpan > timeToLive;
    }
}
