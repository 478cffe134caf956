/*
 * Periodically deletes old files from a registered set of directories. The constructor merges
 * changes to FileTimeToLive, CleanupTimeout and the directory count into one stream. Each change
 * builds a fresh timer through Switch, so only the latest settings drive cleanup. When either span
 * is missing or non-positive, or no directory is registered, the timer is replaced by one that
 * never fires. Each tick runs CleanupFolder on a snapshot of the directories, and disposing the
 * handle from AddDirectory unregisters a directory, which reschedules the timer.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    /// <summary>
    /// Feeds both the timer pipeline and TargetDirectories. A SourceList keeps duplicates, so
    /// adding the same directory twice registers it twice, and each removal handle removes one
    /// entry.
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
            .Select(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"[FolderCleaner] Preparing timer. CleanupTimeout: {CleanupTimeout}, FileTimeToLive: {FileTimeToLive}, directories: {directories.Count}");
                }
                // Example: with CleanupTimeout set to one hour and FileTimeToLive null, this
                // returns Never; setting FileTimeToLive to seven days re-emits, and Switch swaps
                // in a one-hour timer.
                if (CleanupTimeout is not { } cleanupTimeoutValue || cleanupTimeoutValue <= TimeSpan.Zero ||
                    FileTimeToLive is not { } fileTimeToLiveValue || fileTimeToLiveValue <= TimeSpan.Zero ||
                    directories.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(cleanupTimeoutValue);
            })
            .Switch()
            .Subscribe(_ =>
            {
                // ToArray snapshots the list so that adding or removing directories during a run
                // does not disturb the loop. The MaxValue fallback makes no file old enough to
                // delete.
                CleanupFolder(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray());
            })
            .AddTo(Anchors);
        
        // Mirrors the source list into a read-only collection; keeping the subscription in Anchors
        // ends the binding when the service is disposed.
        directories.Connect()
            .Bind(out var targetDirectoriesRo)
            .Subscribe()
            .AddTo(Anchors);
        targetDirectories = targetDirectoriesRo;
    }

    /// <summary>
    /// Catches failures per file, per directory and for the whole run, and none of them escapes. A
    /// bad file therefore does not stop the rest, and an exception cannot end the timer
    /// subscription.
    /// </summary>
    private static void CleanupFolder(IClock clock, TimeSpan timeToLive, DirectoryInfo[] directories)
    {
        using var benchmark = new BenchmarkTimer($"Clean up folders TTL: {timeToLive}", Log);
        try
        {
            // Repeats the pipeline's check, so a direct call with a zero or negative TTL also
            // deletes nothing.
            if (timeToLive <= TimeSpan.Zero)
            {
                benchmark.Step($"Skip clean up, because TTL is {timeToLive}");
                return;
            }
            
            benchmark.Step($"Checking directories: {timeToLive.TotalDays:F2} days, {directories.DumpToString()}");
            var directoryInfos = directories;
            for (var i = 0; i < directoryInfos.Length; i++)
            {
                var directoryInfo = directoryInfos[i];
                benchmark.Step($"Checking '{directoryInfo}' folder");
                try
                {
                    // Refresh drops cached state, so Exists reflects the disk now and not when the
                    // DirectoryInfo was created.
                    directoryInfo.Refresh();
                    if (!directoryInfo.Exists)
                    {
                        benchmark.Step($"Directory '{directoryInfo}' does not exist, skip it");
                        continue;
                    }

                    // Enumerates recursively and collects everything before any deletion begins.
                    var files = directoryInfo.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var targetFiles = files.Where(x => IsTimeToDie(x, clock, timeToLive)).ToArray();

                    var freedSize = 0L;
                    var targetFileInfos = targetFiles;
                    for (var j = 0; j < targetFileInfos.Length; j++)
                    {
                        var fileInfo = targetFileInfos[j];
                        try
                        {
                            // Length is read before Delete, and freedSize grows only after Delete
                            // returns, so failed deletions are not counted.
                            var fileSize = fileInfo.Length;
                            fileInfo.Delete();
                            freedSize += fileSize;
                            benchmark.Step($"Freed {fileSize} bytes from '{directoryInfo}/{fileInfo.Name}'");
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"[FolderCleaner] Failed to cleanup file '{fileInfo.Name}'", e);
                            benchmark.Step($"Failed to cleanup '{directoryInfo}/{fileInfo.Name}' folder: {e.Message}");
                        }
                    }
                    benchmark.Step($"Freed {freedSize} bytes from '{directoryInfo}'. Checked file count: {files.Length}, time to die: {targetFiles.Length}");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to clean up '{directoryInfo}'", e);
                    benchmark.Step($"Failed to clean up '{directoryInfo}' due to error: {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Failed to complete folder cleanup", e);
            benchmark.Step($"Failed to complete folder cleanup, error: {e.Message}");
        }
        finally
        {
            benchmark.Step("Folder cleanup done");
        }

        // A file qualifies only if it still exists, is not read-only, and its age exceeds the TTL.
        // Example: with a TTL of seven days, a file last written eight days ago is deleted and one
        // written six days ago is kept.
        static bool IsTimeToDie(FileInfo file, IClock clock, TimeSpan timeToLive)
        {
            return file.Exists && file.IsReadOnly is false && timeToLive > TimeSpan.Zero &&
                   clock.UtcNow - file.LastWriteTimeUtc > timeToLive;
        }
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

    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory to cleanup list: {directory}. All: {directories.Items.DumpToString()}");
        }
        directories.Add(directory);
        // Disposing removes the directory from the list, which changes the count and rebuilds the
        // timer.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory from cleanup list: {directory}. All: {directories.Items.DumpToString()}");
            }
            directories.Remove(directory);
        });
    }
}
