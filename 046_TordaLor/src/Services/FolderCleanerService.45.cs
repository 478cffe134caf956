/*
 * Deletes files older than a time-to-live from a set of registered directories on a repeating
 * schedule. The constructor merges changes to the two timing properties and to the directory count
 * into one signal; each signal yields either a never-firing stream or a blocking timer, and Switch
 * drops the previous one, so any change restarts the schedule. Each tick passes a snapshot of the
 * directories to Clean, which walks every file recursively and deletes those that PassesFilter
 * accepts. AddDirectory registers a directory and returns a handle whose disposal unregisters it.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog LocalLog = typeof(FolderCleanerService).PrepareLogger();

    private readonly SourceList<DirectoryInfo> directories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        Observable
            .Merge(
                this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout).ToUnit(),
                directories.Connect().CountChanged().ToUnit())
            .Select(
                _ =>
                {
                    if (LocalLog.IsDebugEnabled)
                    {
                        LocalLog.Debug($"Changes folder cleaner properties, timer config: {CleanupTimeout}, files TTL: {FileTimeToLive}, directories count: {directories.Count}");
                    }

                    // A missing or non-positive setting, or an empty directory list, switches to
                    // Observable.Never, which stops the cleanup until a later change makes the
                    // configuration valid again.
                    if (!CleanupTimeout.HasValue || CleanupTimeout.Value <= TimeSpan.Zero ||
                        !FileTimeToLive.HasValue || FileTimeToLive.Value <= TimeSpan.Zero ||
                        directories.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }

                    return Observables.BlockingTimer(CleanupTimeout.Value, GetType().Name);
                })
            .Switch()
            .Subscribe(
                _ =>
                {
                    // The ToArray snapshot lets Clean work on a fixed list while directories are
                    // added or removed. With the MaxValue fallback no file can pass the age check,
                    // so a tick that sees a null TTL deletes nothing.
                    Clean(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray());
                })
            .AddTo(Anchors);
        // The empty Subscribe is what starts the Bind pipeline, which keeps TargetDirectories in
        // step with the source list.
        directories.Connect()
                   .Bind(out targetDirectories)
                   .Subscribe()
                   .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal values avoids raising PropertyChanged, which would otherwise make the
            // constructor's pipeline rebuild and restart the timer for no change.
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

    private static void Clean(IClock clock, TimeSpan ttl, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Started temp folder cleaner, timeout: {ttl}", LocalLog);
        
        // A non-positive TTL would make every file old enough, so it ends the run before any
        // deletion.
        if (ttl <= TimeSpan.Zero)
        {
            timer.Step($"Skipping empty ttl option: {ttl}");
            return;
        }
        timer.Step($"Start processing directories: {ttl.TotalDays:F} days TTL, directories: {directories.DumpToString()}");

        try
        {
            for (var i = 0; i < directories.Length; i++)
            {
                var directory = directories[i];
                timer.Step($"[{directory}] Start processing");

                try
                {
                    // Refresh discards cached state so Exists reflects the disk at this tick
                    // rather than when the DirectoryInfo was created.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        timer.Step($"[{directory}] Directory does not exist");
                        continue;
                    }

                    // The file list is built in full before any deletion. An enumeration error is
                    // caught by the per-directory catch, so only this directory is skipped.
                    var sourceFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var filteredFiles = sourceFiles.Where(x => PassesFilter(x, clock, ttl)).ToArray();
                    var cleanedSize = 0L;
                    for (var fileIndex = 0; fileIndex < filteredFiles.Length; fileIndex++)
                    {
                        var fileInfo = filteredFiles[fileIndex];
                        // Each file has its own try, so one failed delete does not stop the rest.
                        // The size is read before Delete, and cleanedSize counts only files that
                        // were removed.
                        try
                        {
                            var size = fileInfo.Length;
                            timer.Step($"[{directory}] Deleting file: {fileInfo.Name} (size: {size})");
                            fileInfo.Delete();
                            cleanedSize += size;
                        }
                        catch (Exception ex)
                        {
                            LocalLog.Warn("Failed to delete file: " + fileInfo.Name, ex);
                            timer.Step($"[{directory}] Failed to delete file: {fileInfo.Name}, exception: {ex.Message}");
                        }
                    }
                    timer.Step($"[{directory}] Processing finished, cleaned up space: {cleanedSize}, filtered files: {filteredFiles.Length}, source files: {sourceFiles.Length}");
                }
                catch (Exception ex)
                {
                    LocalLog.Warn($"Failed to refresh directory: {directory}", ex);
                    timer.Step($"[{directory}] Failed to process directory, exception: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            LocalLog.Warn("Failed to cleanup some of temporary directories", ex);
            timer.Step($"Failed to cleanup some of temporary directories: {ex.Message}");
        }
        finally 
        {
            timer.Step("Cleanup finished");
        }
    }

    private static bool PassesFilter(FileInfo fileInfo, IClock clock, TimeSpan ttl)
    {
        // Files that have vanished since enumeration or are read-only are kept.
        if (!fileInfo.Exists ||
            fileInfo.IsReadOnly ||
            ttl <= TimeSpan.Zero)
        {
            return false;
        }

        // The comparison is strict: with a 7-day TTL, a file last written 8 days ago is deleted,
        // but one written exactly 7 days ago is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > ttl;
    }

    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (LocalLog.IsDebugEnabled)
        {
            LocalLog.Debug($"Adding directory {directory} to target directories, total count {directories.Items.DumpToString()}");
        }
        directories.Add(directory);
        // Disposing the returned handle removes the directory, which changes the count and so
        // reschedules or stops the timer.
        return Disposable.Create(() =>
        {
            if (LocalLog.IsDebugEnabled)
            {
                LocalLog.Debug($"Removing directory {directory} from target directories, total count {directories.Items.DumpToString()}");
            }
            directories.Remove(directory);
        });
    }
}
