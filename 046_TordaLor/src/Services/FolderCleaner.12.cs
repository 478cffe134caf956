/*
 * Deletes files whose last write is older than a set age from registered directories and all their
 * subdirectories, on a repeating schedule. A change to either timing property, or to the number of
 * directories, rebuilds the schedule, and Switch drops the previous timer so only the latest
 * settings drive ticks. Each tick copies the directory list and hands it, with the clock, to the
 * static Cleanup routine. Cleanup logs its progress through a benchmark timer and catches errors
 * per file, per directory and overall. Directories are added through handles whose disposal
 * removes them again.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleaner).PrepareLogger();
    /// <summary>
    /// Nothing checks for duplicates, so the same directory can be registered more than once.
    /// </summary>
    private readonly SourceList<DirectoryInfo> targetDirectoriesSource = new();
    /// <summary>
    /// Filled by the binding in the constructor and kept in sync while Anchors holds that
    /// subscription.
    /// </summary>
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleaner(IClock timer)
    {
        targetDirectoriesSource
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        // WhenAnyValue also emits the current values on subscription, so the schedule is evaluated
        // once at construction.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectoriesSource.Connect().CountChanged().ToUnit())
            .Select(
                _ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Attempting start cleaup service, cleanup timeout: {CleanupTimeout}, file ttl: {FileTimeToLive}, target directories count: {targetDirectoriesSource.Count}");
                    }
                    
                    // A null TimeSpan? compares false with >, so a null, zero or negative value,
                    // or an empty list, selects Never and leaves cleanup idle until the next
                    // change. For example, CleanupTimeout of 5 minutes with FileTimeToLive null
                    // idles.
                    if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectoriesSource.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }

                    return Observables.BlockingTimer(CleanupTimeout.Value, "FolderCleanerService");
                })
            .Switch()
            .Subscribe(() => Cleanup(timer, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Assigning the current value raises no change notification, so the timer is not
            // restarted.
            if (Equals(FileTimeToLive, value))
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
            if (Equals(CleanupTimeout, value))
            {
                return;
            }

            cleanupTimeout = value;

            RaisePropertyChanged(nameof(CleanupTimeout));
        }
    }

    /// <summary>
    /// Disposing the returned handle removes the directory; the count change re-evaluates the
    /// schedule, and removing the last directory stops cleanup.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory: {directory}, currently: {targetDirectoriesSource.Items.DumpToString()}");
        }

        targetDirectoriesSource.Add(directory);

        return Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Removing directory: {directory}, currently: {targetDirectoriesSource.Items.DumpToString()}");
                }

                targetDirectoriesSource.Remove(directory);
            });
    }

    /// <summary>
    /// Missing and read-only files never expire. With a 7-day limit, a file last written 8 days
    /// before UtcNow is expired, while one written exactly 7 days before is not, because the
    /// comparison is strict.
    /// </summary>
    private static bool IsFileExpired(FileInfo item, IClock clock, TimeSpan timeToLive)
    {
        if (!item.Exists || item.IsReadOnly || timeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        return clock.UtcNow - item.LastWriteTimeUtc > timeToLive;
    }

    private static void Cleanup(IClock timer, TimeSpan timeToLive, DirectoryInfo[] targetDirectories)
    {
        // The using declaration disposes the benchmark after the finally block has logged "Done".
        using var benchmark = new BenchmarkTimer($"Cleaning patch server, current cleanup timeout: {timeToLive}", Log);
        try
        {
            if (timeToLive <= TimeSpan.Zero)
            {
                benchmark.Step($"Invalid file expiration timeout: {timeToLive}");
                return;
            }

            benchmark.Step($"Cleaning patch server, updating file time to live: {timeToLive.TotalDays:0.##} days, directories: {targetDirectories.DumpToString()}");

            foreach (var targetDirectory in targetDirectories)
            {
                benchmark.Step($"Processing directory: {targetDirectory}");
                try
                {
                    // DirectoryInfo caches its state, so Refresh is needed for Exists to reflect
                    // deletions since registration.
                    targetDirectory.Refresh();
                    if (!targetDirectory.Exists)
                    {
                        benchmark.Step($"Directory {targetDirectory} does not exist anymore, skipping it");
                        continue;
                    }

                    // The full listing is built up front so the total file count can be reported;
                    // an enumeration error goes to the per-directory catch.
                    var allFiles = targetDirectory.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();

                    var outdatedFiles = allFiles.Where(x => IsFileExpired(x, timer, timeToLive)).ToArray();

                    var removedSize = 0L;

                    for (var index = 0; index < outdatedFiles.Length; index++)
                    {
                        var expiredFileInfo = outdatedFiles[index];
                        try
                        {
                            // The length is read before Delete, since it can no longer be read
                            // once the file is gone.
                            var size = expiredFileInfo.Length;
                            removedSize += size;
                            benchmark.Step($"[{targetDirectory}] Removing outdated file: {expiredFileInfo.Name} [{size} bytes]");
                            expiredFileInfo.Delete();
                        }
                        catch (Exception e)
                        {
                            // Catching per file lets the remaining expired files in this directory
                            // still be processed.
                            Log.Warn($"Error removing file {expiredFileInfo.Name}", e);
                            benchmark.Step($"[{targetDirectory}] Error removing file: {expiredFileInfo.Name}, {e.Message}");
                        }
                    }
                    benchmark.Step($"Directory {targetDirectory}: removed {removedSize} bytes in {outdatedFiles.Length} outdated files, total files: {allFiles.Length}");
                }
                catch (Exception e)
                {
                    // A failure here skips only this directory; the loop continues with the next
                    // one.
                    Log.Warn($"Error processing directory: {targetDirectory}", e);
                    benchmark.Step($"Error processing directory: {targetDirectory}, {e.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn($"Error cleaning up server", ex);
            benchmark.Step($"Unhandled exception: {ex.Message}");
        }
        finally
        {
            benchmark.Step("Done");
        }
    }
}
