/*
 * Deletes files older than a time-to-live from a changing set of directories, on a timer. Any
 * change to FileTimeToLive, CleanupTimeout or the directory count rebuilds the timer pipeline, and
 * Switch drops the previous timer so only the latest settings drive cleanup. If either interval is
 * null or non-positive, or no directory is registered, the pipeline waits forever instead of
 * ticking. Each tick takes a snapshot of the directory list and checks every file beneath each
 * directory, including subdirectories. AddDirectory registers a directory and returns a handle
 * that removes it again.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    private readonly SourceList<DirectoryInfo> targetDirectorySource;

    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectory;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        targetDirectorySource = new SourceList<DirectoryInfo>();

        // Mirrors the source list into the read-only collection exposed as TargetDirectories, for
        // as long as Anchors keeps the subscription.
        targetDirectorySource
            .Connect()
            .Bind(out targetDirectory)
            .Subscribe()
            .AddTo(Anchors);
            
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectorySource.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Parameters were changed, CleanupTimeout: {CleanupTimeout}, FileTimeToLive: {FileTimeToLive}, TargetDirectories count: {targetDirectorySource.Count}");
                }
                // For example, a 1-hour CleanupTimeout, a 7-day TTL and one directory produce a
                // BlockingTimer with a 1-hour interval. Setting the TTL to zero returns Never
                // instead, and Switch drops the running timer, so cleanup stops.
                if (CleanupTimeout == null || CleanupTimeout <= TimeSpan.Zero ||
                    FileTimeToLive == null || FileTimeToLive <= TimeSpan.Zero ||
                    targetDirectorySource.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(CleanupTimeout.Value, "FileCleanupTimer");
            })
            .Switch()
            .Subscribe(_ =>
            {
                // The TTL is read again when the timer ticks. ToArray copies the directory list,
                // so adding or removing a directory does not change a run that is already in
                // progress.
                CleanupTargets(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectorySource.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    private static void CleanupTargets(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] targetDirectories)
    {
        // Each step is recorded on the benchmark timer, which is disposed when the method exits.
        using var actionTimer = new BenchmarkTimer($"Retention policy: {fileTimeToLive}", Log);
        
        try
        {
            // The method is static and takes the TTL as an argument, so it checks the value
            // itself.
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                actionTimer.Step($"TTL is not positive, nothing to do here: {fileTimeToLive}");
                return;
            }
                
            actionTimer.Step($"Cleaning up folders (TTL limit: {fileTimeToLive.TotalDays:F1}): {targetDirectories.DumpToString()}");

            foreach (var directory in targetDirectories)
            {
                actionTimer.Step($"Processing {directory}, processing folder");
                try
                {
                    // Refresh updates the cached state, so Exists reflects the disk at this tick
                    // and not the moment the directory was registered.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        actionTimer.Step($"Directory {directory} does not exist, nothing to do here...");
                       continue; 
                    }

                    // The file list is materialised before filtering so the summary can report the
                    // total file count.
                    var files = directory.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();

                    var candidates = files.Where(x => ShouldDeleteFile(x, clock, fileTimeToLive)).ToArray();

                    long freedBytes = 0;
                    for (var i = 0; i < candidates.Length; i++)
                    {
                        var target = candidates[i];
                        try
                        {
                            // The size is read before Delete because the file is gone afterwards.
                            // A failed delete is logged and skipped, and its size is not added to
                            // freedBytes.
                            var fileSize = target.Length;
                            target.Delete();
                            actionTimer.Step($"Processing {directory}, Deleted '{target.Name}' ({fileSize} bytes)");
                            
                            freedBytes += fileSize;
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to delete target file: {target.Name}", e);
                            actionTimer.Step($"Processing {directory}, Deleting '{target.Name}' failed: {e.Message}");
                        }
                    }
                    
                    // candidates.Length counts every attempted deletion, including the ones that
                    // failed.
                    actionTimer.Step($"Processing {directory}, freed {freedBytes} bytes by removing {candidates.Length} out of {files.Length} files");
                }
                catch (Exception e)
                {
                    // An error in one directory, such as a failed enumeration, is logged, and the
                    // loop moves on to the next directory.
                    Log.Warn($"Failed to process target directory {directory}", e);
                    actionTimer.Step($"Processing {directory}, failed to process directory: {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Failed to cleanup folders", e);
            actionTimer.Step($"Failed to cleanup folders: {e.Message}");
        }
        finally
        {
            actionTimer.Step("Finished");
        }
    }

    private static bool ShouldDeleteFile(FileInfo fileInfo, IClock clock, TimeSpan fileTimeToLive)
    {
        // Missing or read-only files are never deleted.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        // For example, a file last written 10 days ago with a 7-day TTL gives 10 > 7, so it is
        // deleted. A file exactly 7 days old is kept because the comparison is strict.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > fileTimeToLive;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectory;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Setting an equal value returns early, so no PropertyChanged is raised and the timer
            // is not restarted.
            if (Equals(FileTimeToLive, value))
            {
                return;
            }
            
            this.fileTimeToLive = value;
            this.RaisePropertyChanged();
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
            this.RaisePropertyChanged();
        }
    }

    public IDisposable AddDirectory(DirectoryInfo targetDirectory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding new target directory: {targetDirectory}, current: {targetDirectorySource.Items.DumpToString()}");
        }
            
        // Adding a directory changes the count, which restarts the timer pipeline. Disposing the
        // handle removes the directory again and also changes the count.
        targetDirectorySource.Add(targetDirectory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing target directory: {targetDirectory}, current: {targetDirectorySource.Items.DumpToString()}");
            }
            targetDirectorySource.Remove(targetDirectory);
        });
    }
}
