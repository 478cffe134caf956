/*
 * Deletes files older than a time-to-live from a set of registered directories on a repeating
 * timer. The constructor merges changes to FileTimeToLive, CleanupTimeout and the directory count
 * into one stream, and each emission replaces the running timer through Switch, so only the latest
 * settings drive ticks. On each tick the directory list is copied and passed to Cleanup, which
 * walks every file recursively and deletes those IsTimeToDelete accepts. AddDirectory returns a
 * handle whose disposal unregisters the directory.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using log4net;
using Newtonsoft.Json;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    
    /// <summary>
    /// A plain list, so adding the same directory twice stores it twice and Cleanup then walks it
    /// twice.
    /// </summary>
    private readonly SourceList<DirectoryInfo> targetDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesRo;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Bind assigns targetDirectoriesRo while this chain is built, so TargetDirectories is
        // populated before the constructor finishes.
        targetDirectories
            .Connect()
            .Bind(out targetDirectoriesRo)
            .Subscribe()
            .AddTo(Anchors);

        // Each emission builds a fresh timer source and Switch disposes the previous one, so
        // changing CleanupTimeout from 5 to 10 minutes restarts the countdown at 10 minutes.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Setting up cleanup timer, timeout = {CleanupTimeout}/{FileTimeToLive}, target directories: {targetDirectories.Count}");
                }

                // A null, zero or negative setting, or an empty list, maps to Never, which halts
                // cleanup until a valid combination arrives.
                if (CleanupTimeout is not {} cleanupTimeout2 || cleanupTimeout2 <= TimeSpan.Zero ||
                    FileTimeToLive is not {} fileTimeToLive2 || fileTimeToLive2 <= TimeSpan.Zero ||
                    targetDirectories.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(cleanupTimeout2, "Directory cleaner");
            })
            .Switch()
            .Subscribe(() => Cleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesRo;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Assigning an equal value returns early without notifying, so it does not restart the
            // timer.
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

    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"adding directory to cleaner: {directoryInfo}, currently total {targetDirectories.Items.DumpToString()}");
        }

        targetDirectories.Add(directoryInfo);
        // Disposing removes one matching entry; that changes the count and re-evaluates the timer,
        // so removing the last directory stops cleanup.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory to cleaner: {directoryInfo}, currently total {targetDirectories.Items.DumpToString()}");
            }
            
            targetDirectories.Remove(directoryInfo);
        });
    }

    private static void Cleanup(IClock clock, TimeSpan ttl, DirectoryInfo[] targetDirectories)
    {
        using var timer = new BenchmarkTimer($"Cleaning up directories with ttl = {ttl}", Log);
        try
        {
            if (ttl <= TimeSpan.Zero)
            {
                timer.Step($"Skipping directory cleanup: wrong TTL value ({ttl})");
                return;
            }
            
            timer.Step($"Cleaning up {ttl.TotalDays} on {targetDirectories.DumpToString()}");
            foreach (var targetDirectory in targetDirectories)
            {
                timer.Step($"culling {targetDirectory}");
                try
                {
                    // Refresh drops cached state so Exists reflects the disk now rather than when
                    // the DirectoryInfo was created.
                    targetDirectory.Refresh();
                    if (!targetDirectory.Exists)
                    {
                        timer.Step($"directory {targetDirectory} does not exist");
                        continue;
                    }

                    // The file list is materialized before any deletion, so deleting files does
                    // not disturb the enumeration.
                    var allFiles = targetDirectory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filesToDelete = allFiles.Where(x => IsTimeToDelete(x, clock, ttl)).ToArray();
                    var cleanedUp = 0L;
                    for (var jdx = 0; jdx < filesToDelete.Length; jdx++)
                    {
                        var fileToDelete = filesToDelete[jdx];
                        // A failure on one file is logged and the loop moves on to the next file.
                        try
                        {
                            // The size is captured before Delete so the byte total counts the
                            // removed file.
                            var size = fileToDelete.Length;
                            fileToDelete.Delete();
                            timer.Step($"directory {targetDirectory} deleted file {fileToDelete.Name}, size: {size}");
                            cleanedUp += size;
                        }
                        catch (Exception e)
                        {
                            Log.Warn("Failed to delete file: " + fileToDelete.Name, e);
                            timer.Step($"directory {targetDirectory} failed to delete file: {fileToDelete.Name}. {e.Message}");
                        }
                    }

                    timer.Step($"directory {targetDirectory} cleaned up {cleanedUp} bytes, filtered {filesToDelete.Length} of {allFiles.Length} files");
                }
                catch(Exception e)
                {
                    Log.Warn($"Failed to cleanup directory: {targetDirectory}", e);
                    timer.Step($"Failed to cleanup directory: {targetDirectory}. {e.Message}");
                }
            }
        }
        catch(Exception ex)
        {
            Log.Warn("Failed to execute cleanup", ex);
            timer.Step($"Failed to execute cleanup: " + ex.Message);
        }
        finally
        {
            timer.Step("done");
        }
    }

    private static bool IsTimeToDelete(FileInfo src, IClock clock, TimeSpan ttl)
    {
        // With a 7-day ttl, a file last written 8 days ago is deleted and one written 6 days ago
        // is kept; read-only files are never deleted.
        return src.Exists && !src.IsReadOnly && ttl > TimeSpan.Zero && clock.UtcNow - src.LastWriteTimeUtc > ttl;
    }
}
