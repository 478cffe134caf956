/*
 * Periodically deletes files older than a time-to-live from a set of registered directories. Any
 * change to FileTimeToLive, CleanupTimeout or the number of directories rebuilds the schedule. If
 * both durations are positive and at least one directory is registered, a timer from
 * Observables.BlockingTimer is started with the cleanup timeout; otherwise nothing fires. Each
 * timer emission passes a snapshot of the directories to CleanupFolders, which lists every file
 * recursively, keeps those IsOutdated accepts, deletes them and logs each step. Directories are
 * added through AddDirectory, and disposing its returned handle removes them; all subscriptions
 * are held in Anchors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using log4net;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    private readonly SourceList<DirectoryInfo> targetDirectoriesSource = new SourceList<DirectoryInfo>();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Binds the source list into the read-only collection exposed as TargetDirectories.
        targetDirectoriesSource
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        // Count changes are merged in so that adding or removing a directory also reschedules;
        // Switch drops the previous timer, so only the latest settings drive cleanups.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectoriesSource.Connect().CountChanged().ToUnit())
            .Do(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Starting timer, timeout: {CleanupTimeout}, TTL: {FileTimeToLive}, directoriesCount: {targetDirectoriesSource.Count}");
                }
            })
            .Select(x =>
            {
                // Lifted comparisons with null are false, so a null, zero or negative timeout or
                // TTL disables cleanup; for example, CleanupTimeout null yields Never.
                if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectoriesSource.Count <= 0)
                {
                    return Observable.Never<long>();
                }
                var cleanupTimeoutValue = CleanupTimeout!.Value;
                return Observables.BlockingTimer(cleanupTimeoutValue, log: null);
            })
            .Switch()
            .Subscribe(_ =>
            {
                // The directories are copied to an array so the list can change while a cleanup
                // runs; the MaxValue fallback applies only if the TTL is null at the moment of the
                // tick.
                CleanupFolders(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    private static void CleanupFolders(IClock clock, TimeSpan timeToLive, DirectoryInfo[] directories)
    {
        using var sw = new BenchmarkTimer($"Cleaning up targetDirectories, ttl: {timeToLive}", Log);
        try
        {
            // A non-positive TTL logs and returns without touching files; the finally block still
            // logs completion.
            if (timeToLive <= TimeSpan.Zero)
            {
                sw.Step($"Cleanup is invalid, TTL is {timeToLive}");
                return;
            }
            sw.Step($"Cleanup old targetDirectories, ttl: {timeToLive.TotalDays:F2} days: {directories.DumpToString()}");

            foreach (var directory in directories)
            {
                sw.Step($"Inspecting directory {directory}");
                try
                {
                    // Refresh re-reads the disk so Exists is not answered from cached state.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        sw.Step($"Directory {directory} does no longer exist");
                        continue;
                    }

                    // All files are materialized first so the final message can report how many
                    // were found versus removed.
                    var recordedFiles = directory
                        .EnumerateFiles("*", SearchOption.AllDirectories)
                        .ToArray();
                    var filesToCleanup = recordedFiles
                        .Where(file => IsOutdated(file, clock, timeToLive))
                        .ToArray();
                    long totalSize = 0;
                    for (var index = 0; index < filesToCleanup.Length; index++)
                    {
                        var fileToDelete = filesToCleanup[index];

                        // A failure on one file is logged and the loop moves on to the next file.
                        try
                        {
                            // The size is read before Delete, so totalSize counts only files that
                            // were actually deleted.
                            var fileSize = fileToDelete.Length;
                            fileToDelete.Delete();
                            totalSize += fileSize;
                            sw.Step($"{directory}\\{fileToDelete.Name} (size: {fileSize}) - deleted");
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to delete file {fileToDelete.Name}", ex);
                            sw.Step($"{directory}\\{fileToDelete.Name} - failed: {ex.Message}");
                        }
                    }

                    sw.Step($"Done for {directory}, cleaned up total {totalSize} bytes, removed {filesToCleanup.Length} of {recordedFiles.Length} files");
                }
                catch (Exception ex)
                {
                    // Errors while enumerating one directory are logged and the loop continues
                    // with the next directory.
                    Log.Warn($"Failed to clear directory {directory}", ex);
                    sw.Step($"Directory {directory} - failed {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to cleanup directories", ex);
            sw.Step($"Cleanup failed: {ex.Message}");
        }
        finally
        {
            sw.Step("Cleanup completed");
        }
    }

    private static bool IsOutdated(FileInfo file, IClock clock, TimeSpan timeToLive)
    {
        // Missing or read-only files are never treated as outdated, so they are kept.
        if (!file.Exists || file.IsReadOnly || timeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        // With a TTL of 7 days, a file last written 10 days ago has an age of 10 days and is
        // deleted; one exactly 7 days old is kept because the test is strict.
        var fileAge = clock.UtcNow - file.LastWriteTimeUtc;
        return fileAge > timeToLive;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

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
    /// Disposing the returned handle removes the directory, which changes the count and so
    /// reschedules or stops the timer.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding target directory {directory} to existing {targetDirectoriesSource.Items.DumpToString()}");
        }

        targetDirectoriesSource.Add(directory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing target directory {directory} from existing {targetDirectoriesSource.Items.DumpToString()}");
            }

            targetDirectoriesSource.Remove(directory);
        });
    }
}
