/*
 * Deletes files older than a time-to-live from a set of registered folders, on each tick of a
 * timer whose schedule follows the current settings. Callers register a folder with AddDirectory
 * and unregister it by disposing the returned handle. The folder list, FileTimeToLive and
 * CleanupTimeout feed one reactive pipeline built in the constructor, and Switch drops the
 * previous timer whenever any of them changes. Each tick copies the folder list and passes it to
 * Cleanup, which recursively scans every folder and deletes the expired files.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.IO;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    /// <summary>
    /// Owned folder list; both the bound collection and the count-change trigger read from it.
    /// </summary>
    private readonly DynamicData.SourceList<DirectoryInfo> targetDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> directories;
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        targetDirectories
            .Connect()
            .Bind(out var bindTargetDirs)
            .Subscribe()
            .AddTo(Anchors);

        // The Bind subscription held in Anchors keeps this read-only view in step with
        // targetDirectories.
        directories = bindTargetDirs;
            
        // A change to either property or to the folder count rebuilds the timer. ToUnit lets these
        // different streams merge.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Cleanup folder setup changed (CleanupTimeout: {CleanupTimeout}, FileTimeToLive: {FileTimeToLive}, TargetDirectories: {targetDirectories.Count})");
                }

                var cleanupTimeoutLocal = CleanupTimeout;
                // Cleanup is off if the timeout or the TTL is null or not positive, or no folder
                // is registered. For example, CleanupTimeout of 5 minutes with FileTimeToLive null
                // returns Never, and Switch then cancels any running timer.
                if (cleanupTimeoutLocal == null || cleanupTimeoutLocal <= TimeSpan.Zero || FileTimeToLive == null || FileTimeToLive <= TimeSpan.Zero || targetDirectories.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(cleanupTimeoutLocal.Value);
            })
            .Switch()
            .Subscribe(_ =>
            {
                // The TTL is read when the tick fires, not when the timer was set up. Null becomes
                // TimeSpan.MaxValue, so no file is old enough. The folder list is copied into an
                // array so that Add or Remove calls made during cleanup do not change the loop.
                var targetDirectoriesLocal = FileTimeToLive;
                var dirsToClean = targetDirectories.Items.ToArray();
                Cleanup(clock, targetDirectoriesLocal ?? TimeSpan.MaxValue, dirsToClean);
            }).AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => directories;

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

    public IDisposable AddDirectory(DirectoryInfo target)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Add cleanup folder {target}, folders:{targetDirectories.Items.DumpToString()}");
        }
        targetDirectories.Add(target);
        // Disposing removes the folder, which changes the count and reschedules or stops the
        // timer.
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Remove cleanup folder {target}, folders:{targetDirectories.Items.DumpToString()}");
            }
            targetDirectories.Remove(target);
        });
    }

    private static void Cleanup(IClock clock, TimeSpan byTimeToLive, DirectoryInfo[] directories)
    {
        using var threadWatch = new BenchmarkTimer($"InternalFolderCleanupService.Cleanup({byTimeToLive})", Log);
        try
        {
            // Cleanup returns here when the TTL is zero or negative.
            if (byTimeToLive <= TimeSpan.Zero)
            {
                threadWatch.Step($"DISABLED: {nameof(FileTimeToLive)}={byTimeToLive}");
                return;
            }
            threadWatch.Step($"cleaning {byTimeToLive.TotalDays:0.###} days, folders:{directories.DumpToString()}");
            foreach (var dir in directories)
            {
                threadWatch.Step($"Processing folder {dir}");
                try
                {
                    // Refresh reloads the folder's state from disk, so Exists is current when the
                    // tick runs.
                    dir.Refresh();
                    if (!dir.Exists)
                    {
                        threadWatch.Step($"Folder {dir} doesn't exist anymore");
                        continue;
                    }

                    // The listing is loaded into an array before any delete. An error while
                    // listing is caught per folder, so the other folders still get cleaned.
                    var allFiles = dir.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var filesToDelete = allFiles.Where(x => IsExpired(x, clock, byTimeToLive)).ToArray();
                    var removed = 0L;
                    foreach (var fileInfo in filesToDelete)
                    {
                        try
                        {
                            // Length is read before Delete, so removed counts only the files whose
                            // delete finished without an exception.
                            var length = fileInfo.Length;
                            threadWatch.Step($"Folder {dir}: Delete file {fileInfo.Name}, size: {length}");
                            fileInfo.Delete();
                            removed += length;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to delete file {fileInfo.Name}", ex);
                            threadWatch.Step($"Folder {dir}: Failed to delete file {fileInfo.Name}, error: {ex.Message}");
                        }
                    }
                    threadWatch.Step($"Folder {dir}: {removed} bytes is removed, deleted {filesToDelete.Length}/{allFiles.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to process directory {dir}", ex);
                    threadWatch.Step($"Failed to process directory {dir}: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to cleanup", ex);
            threadWatch.Step("Failed to cleanup: " + ex.Message);
        }
        finally
        {
            // The Stop step is logged on every path, including the early return.
            threadWatch.Step("Stop");
        }
    }

    private static bool IsExpired(FileInfo x, IClock clock, TimeSpan ttl)
    {
        // A file is expired only if it exists, is not read-only, and its age is strictly greater
        // than the TTL. For example, with a 7-day TTL, a file last written 8 days before
        // clock.UtcNow is deleted, while a file exactly 7 days old is kept.
        return x.Exists && !x.IsReadOnly && ttl > TimeSpan.Zero && (clock.UtcNow - x.LastWriteTimeUtc) > ttl;
    }
}
