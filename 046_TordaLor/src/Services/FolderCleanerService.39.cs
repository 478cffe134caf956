/*
 * Deletes files older than a configurable age from a set of registered directories on a timer. The
 * constructor binds the writable directory list to a read-only view. It also rebuilds the timer
 * whenever the age limit, the interval or the directory count changes, and Switch drops the
 * previous timer so only the latest settings drive cleanup. Each timer value snapshots the
 * directories and passes them with the clock to CleanInternal, which walks every directory
 * recursively and deletes the files IsFileToBeRemoved accepts. AddDirectory returns a handle whose
 * disposal unregisters that directory.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using System.IO;
using System.Reactive.Linq;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    /// <summary>
    /// Writable source of registered directories; changes flow into directoriesCollection, which
    /// TargetDirectories exposes.
    /// </summary>
    private readonly SourceList<DirectoryInfo> directories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> directoriesCollection;
    private TimeSpan? cleanupTimeout;
    private TimeSpan? timeToLive;

    public FolderCleanerService(
        IClock clock)
    {
        directories
            .Connect()
            .Bind(out directoriesCollection)
            .Subscribe()
            .AddTo(Anchors);
            
        // Every change to TTL, interval or directory count produces a new inner observable. Switch
        // unsubscribes from the previous one, so the timer restarts with current settings.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(directories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                var timeout = CleanupTimeout;
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Reading cleanup timeout: {CleanupTimeout}, TTL: {FileTimeToLive}, directories count: {directories.Count}");
                }
                // Cleanup is disabled when the interval or TTL is missing or not positive, or when
                // no directory is registered. Never keeps Switch idle until the next change.
                if (timeout == null || timeout <= TimeSpan.Zero || FileTimeToLive == null || FileTimeToLive <= TimeSpan.Zero || directories.Count <= 0)
                {
                    return Observable.Never<long>();
                }
                    
                return Observables.BlockingTimer(timeout.Value, "SubscribeCleanupTimeout");
            })
            .Switch()
            .Subscribe(() => CleanInternal(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray()))
            .AddTo(Anchors);
    }
    

    private static void CleanInternal(IClock clock, TimeSpan timeToLive, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Cleaning with ttl {timeToLive}", Log);
        try
        {
            // CleanInternal is static and takes the TTL as an argument, so it checks the value
            // itself rather than relying on the caller's guard.
            if (timeToLive <= TimeSpan.Zero)
            {
                timer.Step($"Time to live value is not positive: {timeToLive}, skipping processing");
                return;
            }
            
            timer.Step($"Cleaning with ttl {timeToLive.TotalDays:F0} days in directories (can process in parallel):\r\n'{directories.DumpToString()}");
            for (var index = 0; index < directories.Length; index++)
            {
                var directory = directories[index];
                timer.Step($"Processing directory '{directory}'");
                try
                {
                    // DirectoryInfo caches its state, so Refresh is needed for Exists to reflect
                    // the disk now.
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        timer.Step($"Directory is not exist '{directory}', skipping");
                        continue;
                    }
                    
                    // The full listing is materialised before any deletion, so deleting doesn't
                    // disturb enumeration, and its length gives the total in the summary.
                    var allFiles = directory
                        .EnumerateFiles("*", SearchOption.AllDirectories)
                        .ToArray();

                    var filesToRemove = allFiles
                        .Where(x => IsFileToBeRemoved(x, clock, timeToLive))
                        .ToArray();
                        
                    var freedBytes = 0L;
                    for (var i = 0; i < filesToRemove.Length; i++)
                    {
                        var fileInfo = filesToRemove[i];
                        try
                        {
                            var length = fileInfo.Length;
                            timer.Step($"Processing directory '{directory}' file '{fileInfo.Name}', size: {length}");
                            freedBytes += length;
                                
                            // A failed delete is logged and the loop moves on to the next file.
                            fileInfo.Delete();
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to remove {fileInfo.Name}", ex);
                            timer.Step($"Processing directory '{directory}' file '{fileInfo.Name}' - failed to remove [{ex.Message}]");
                        }
                    }

                    timer.Step($"Processing directory '{directory}' done, freed bytes: {freedBytes} files removed: {filesToRemove.Length}/{allFiles.Length}");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to remove {directory}", ex);
                    timer.Step($"Processing directory '{directory}' - exception occured: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Directory cleaning aborted due to an error", ex);
            timer.Step($"Error occured: {ex.Message}");
        }
        finally
        {
            timer.Step("Cleanup done");
        }
    }

    /// <summary>
    /// Only existing, writable files strictly older than the TTL qualify. With a TTL of 7 days, a
    /// file last written 8 days ago is removed, while one written exactly 7 days ago is kept.
    /// </summary>
    private static bool IsFileToBeRemoved(FileInfo file, IClock clock, TimeSpan timeToLive)
    {
        if (!file.Exists || file.IsReadOnly || timeToLive <= TimeSpan.Zero)
        {
            return false;
        }
        return clock.UtcNow - file.LastWriteTimeUtc > timeToLive;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => directoriesCollection;

    public TimeSpan? FileTimeToLive
    {
        get => timeToLive;
        set => RaiseAndSetIfChanged(ref timeToLive, value);
    }

    public TimeSpan? CleanupTimeout
    {
        get => cleanupTimeout;
        set => RaiseAndSetIfChanged(ref cleanupTimeout, value);
    }

    /// <summary>
    /// Adding a directory changes the count, which re-arms the timer. Disposing the returned handle
    /// removes that same instance; adding the same path twice requires disposing both handles to
    /// remove it fully.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo path)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory '{path}' to existing {directories.Items.DumpToString()}");
        }
        directories.Add(path);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory '{path}' from existing {directories.Items.DumpToString()}");
            }
            directories.Remove(path);
        });
    }
}
