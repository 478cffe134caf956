/*
 * Deletes files whose last write is older than a configurable time-to-live from a set of
 * registered directories, on a timer. Callers register a directory with AddDirectory and
 * unregister it by disposing the returned handle. FileTimeToLive and CleanupTimeout set the
 * deletion age and the timer. A change to either setting, or to the directory count, rebuilds the
 * timer, so only the latest configuration drives cleanups. Each tick scans a snapshot of the
 * directories recursively and keeps going past failures on single files or directories.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using ObjectExtensions = TordaLor.Scaffolding.ObjectExtensions;
using ObservableExtensions = TordaLor.Scaffolding.ObservableExtensions;
using TypeExtensions = TordaLor.Scaffolding.TypeExtensions;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    private readonly SourceList<DirectoryInfo> targetDirectoriesSource;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        targetDirectoriesSource = new SourceList<DirectoryInfo>();
        // Bind mirrors the source list into the read-only TargetDirectories collection. The
        // subscription lives in Anchors until the service is disposed.
        targetDirectoriesSource
            .Connect()
            .Bind(out var directories)
            .Subscribe()
            .AddTo(Anchors);

        // Each change to a setting or to the list size yields a new inner observable. Switch drops
        // the previous timer, so a superseded timeout stops firing.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectoriesSource.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Timer set: CleanupTimeout: {CleanupTimeout}, FileTimeToLive: {FileTimeToLive}, Directories: {targetDirectoriesSource.Count}");
                }

                // Cleanup pauses while there is no timeout, the timeout is not positive, or the
                // list is empty. For example, a null CleanupTimeout gives Never, and no cleanup
                // runs.
                if (CleanupTimeout is not {} timeout || timeout <= TimeSpan.Zero || targetDirectoriesSource.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                // Each tick cleans an array copy of the current directories. A null FileTimeToLive
                // becomes TimeSpan.MaxValue, and no file age can exceed it, so nothing is deleted.
                return Observables.BlockingTimer(timeout, "DirectoryCleanup", default);
            })
            .Switch()
            .Subscribe(_ => CleanFolders(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray()))
            .AddTo(Anchors);

        targetDirectories = directories;
    }

    private static void CleanFolders(IClock clock, TimeSpan timeToLive, DirectoryInfo[] folders)
    {
        using var benchmark = new BenchmarkTimer($"Cleaning, TTL: {timeToLive}", Log);
        try
        {
            // A zero or negative TTL skips the scan entirely rather than treating every file as
            // expired.
            if (timeToLive <= TimeSpan.Zero)
            {
                benchmark.Step($"Cleanup scan is disabled: {timeToLive}");
                return;
            }
            
            benchmark.Step($"Cleaning folders older than {timeToLive.TotalDays:F1} days: {folders.DumpToString()}");
                
            for (var directoryIndex = 0; directoryIndex < folders.Length; directoryIndex++)
            {
                var directory = folders[directoryIndex];
                benchmark.Step($"Directory {directory}: checking for expired files");

                try
                {
                    // DirectoryInfo caches its state. Refresh makes Exists reflect the disk at
                    // tick time, since a directory may have been removed after it was registered.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        benchmark.Step($"  directory {directory} doesn't exist");
                        continue;
                    }

                    // The full listing is materialized so the summary can report expired files out
                    // of the total. An enumeration error here falls to the per-directory catch.
                    var allFiles = directory.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var files = allFiles
                        .Where(x => IsExpired(x, clock, timeToLive))
                        .ToArray();
                    var releasedSpace = 0L;
                    
                    for (var fileIndex = 0; fileIndex < files.Length; fileIndex++)
                    {
                        var file = files[fileIndex];
                        try
                        {
                            // The length is read before deletion so releasedSpace counts only
                            // files that were actually deleted.
                            var length = file.Length;
                            file.Delete();
                            releasedSpace += length;
                            benchmark.Step($"Directory {directory}: {file.Name}({length}) is deleted due to EOL expiration");
                        }
                        catch (Exception ex)
                        {
                            // One undeletable file, such as one locked or already gone, is logged
                            // and skipped without aborting the directory.
                            Log.Warn("Failed to delete expired file: " + file.Name, ex);
                            benchmark.Step($"Directory {directory}: failed to remove {file.Name} due to EOL expiration: {ex.Message}");
                        }
                    }
                    benchmark.Step($"Directory {directory}: freed up {releasedSpace} bytes by removing {files.Length} files out of {allFiles.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to handle temp directory check: {directory}", ex);
                    benchmark.Step($"Directory {directory}: failure while performing daily cleanup: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            // Only failures outside the per-directory handling reach this catch. The finally block
            // marks the benchmark done in every case.
            Log.Warn("Failed to reset cache directories", ex);
            benchmark.Step($"Failed to reset cache directories: {ex.Message}");
        }
        finally
        {
            benchmark.Step("Done");
        }
    }

    /// <summary>
    /// A file is expired only if it exists, is not read-only, and its age strictly exceeds a
    /// positive eol. With eol = 7 days, a file last written 8 days ago is expired, but one written
    /// exactly 7 days ago is not.
    /// </summary>
    private static bool IsExpired(FileInfo file, IClock clock, TimeSpan eol)
    {
        return file.Exists &&
               !file.IsReadOnly && eol > TimeSpan.Zero &&
               clock.UtcNow - file.LastWriteTimeUtc > eol;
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
    /// Adding the same directory twice creates two entries. Each returned handle removes one entry
    /// when disposed.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Trying to add directory: {directory}, current directories: {targetDirectoriesSource.Items.DumpToString()}");
        }
        targetDirectoriesSource.Add(directory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Trying to remove directory: {directory}, current directories: {targetDirectoriesSource.Items.DumpToString()}");
            }
            targetDirectoriesSource.Remove(directory);
        });
    }
}
