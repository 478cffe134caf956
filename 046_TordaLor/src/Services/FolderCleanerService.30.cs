/*
 * Deletes files older than a time-to-live from a changing set of registered directories, on a
 * repeating schedule. Callers register folders through AddDirectory and undo that by disposing the
 * returned handle; the list is mirrored into TargetDirectories. Any change to FileTimeToLive,
 * CleanupTimeout or the directory count rebuilds the schedule, and each timer tick runs
 * CleanupDirectories over a snapshot of the directories. Cleanup walks every folder recursively
 * and logs failures at the file, directory and whole-run level without letting them escape.
 */
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using Microsoft.Extensions.Logging.Abstractions;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    private readonly SourceList<DirectoryInfo> directoriesSource = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Keeps targetDirectories in step with the source list for as long as the service is not
        // disposed.
        directoriesSource
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        // The count is merged in so that adding the first directory or removing the last one also
        // re-evaluates the schedule, not only changes to the two intervals.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(directoriesSource.Connect().CountChanged().ToUnit())
            .Select(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Cleaner] New settings received - timeout:{CleanupTimeout}, fileTimeout:{FileTimeToLive}, directories: {directoriesSource.Count}");
                }
                
                // Any missing or non-positive interval, or an empty list, parks the pipeline. For
                // example, with CleanupTimeout of 1h and FileTimeToLive null, nothing is ever
                // scheduled.
                if (!CleanupTimeout.HasValue || CleanupTimeout.Value <= TimeSpan.Zero || !FileTimeToLive.HasValue || FileTimeToLive.Value <= TimeSpan.Zero || directoriesSource.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                // Switch disposes the previous inner sequence, so only the newest timer drives
                // cleanup. Each tick copies the directory items with ToArray, so adds or removes
                // during a run do not affect it.
                return Observables.BlockingTimer(CleanupTimeout.Value, nameof(FolderCleanerService));
            })
            .Switch()
            .Subscribe(() => { CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, directoriesSource.Items.ToArray()); })
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    private static void CleanupDirectories(IClock clock, TimeSpan timeSpan, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"[{nameof(FolderCleanerService)}] Cleanup iteration completed, files: {timeSpan}", Log);

        try
        {
            // The caller substitutes TimeSpan.MaxValue for a null TTL, so only a zero or negative
            // value is rejected here.
            if (timeSpan <= TimeSpan.Zero)
            {
                timer.Step($"[{nameof(FolderCleanerService)}] Invalid cleanup timeout: {timeSpan}");
                return;
            }
            
            timer.Step($"[{nameof(FolderCleanerService)}] Started to remove files older than {timeSpan.TotalDays:F} days, directories: {directories.DumpToString()}");

            foreach (var directory in directories)
            {
                timer.Step($"[{nameof(FolderCleanerService)}] Removing old files in {directory}");
                try
                {
                    // Refresh discards cached metadata so Exists reflects a folder deleted since
                    // registration.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        timer.Step($"[{nameof(FolderCleanerService)}] Directory {directory} does not exist anymore");
                        continue;
                    }

                    // The listing is materialized before any deletion so removing files cannot
                    // disturb enumeration. An enumeration error such as denied access falls to
                    // this directory's catch, and the next directory is still processed.
                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var oldFiles = allFiles.Where(x => IsOld(x, clock, timeSpan)).ToArray();
                    var bytesRemoved = 0L;
                    for (var i = 0; i < oldFiles.Length; i++)
                    {
                        var file = oldFiles[i];
                        // A failure on one file is logged and the loop moves on to the remaining
                        // old files.
                        try
                        {
                            var fileLength = file.Length;
                            bytesRemoved += fileLength;
                            timer.Step($"[{nameof(FolderCleanerService)}] Removing {directory}\\{file.Name}, size: {fileLength}");
                            file.Delete();
                        }
                        catch (Exception e)
                        {
                            Log.Warn("Failed to remove file: " + file.Name, e);
                            timer.Step($"[{nameof(FolderCleanerService)}] Failed to remove file {directory}\\{file.Name}: {e.Message}");
                        }
                    }

                    timer.Step(
                        $"[{nameof(FolderCleanerService)}] Cleaned up {directory}, removed {bytesRemoved} bytes, {oldFiles.Length}/{allFiles.Length} files");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to remove outdated files in {directory}", e);
                    timer.Step($"[{nameof(FolderCleanerService)}] Cleanup {directory} did not finish successfully: {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Failed to cleanup directories", e);
            timer.Step($"[{nameof(FolderCleanerService)}] Cleanup failed: " + e.Message);
        }
        finally
        {
            timer.Step($"[{nameof(FolderCleanerService)}] Cleanup finished");
        }
    }

    private static bool IsOld(FileInfo fileInfo, IClock clock, TimeSpan timeSpan)
    {
        // Missing and read-only files are never treated as old, so they are never deleted.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || timeSpan <= TimeSpan.Zero)
        {
            return false;
        }

        // The age must strictly exceed the TTL. With UtcNow at 10:00, LastWriteTimeUtc at 07:00
        // and a 2h TTL, the age is 3h, so the file is old. At exactly 2h it is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > timeSpan;
    }

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        // Notifies only when the value actually changes, which is what triggers WhenAnyValue to
        // rebuild the schedule.
        set => RaiseAndSetIfChanged(ref fileTimeToLive, value);
    }

    public TimeSpan? CleanupTimeout
    {
        get => cleanupTimeout;
        set => RaiseAndSetIfChanged(ref cleanupTimeout, value);
    }

    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[FolderCleaner] Adding directory: {directoryInfo}, current list: {directoriesSource.Items.DumpToString()}");
        }
        
        // Duplicates are not checked, so registering the same folder twice adds two entries.
        directoriesSource.Add(directoryInfo);
        // Disposing removes the entry, and the resulting count change re-evaluates scheduling.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[FolderCleaner] Removing directory: {directoryInfo}, current list: {directoriesSource.Items.DumpToString()}");
            }
            
            directoriesSource.Remove(directoryInfo);
        });
    }
}
