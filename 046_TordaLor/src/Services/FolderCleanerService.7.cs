/*
 * Runs a periodic cleanup that deletes old files from a set of registered directories. Callers
 * register a directory with AddDirectory and unregister it by disposing the returned handle. The
 * constructor rebuilds a timer whenever FileTimeToLive, CleanupTimeout or the directory count
 * changes, and each tick runs CleanupDirectories over a snapshot of the current directories.
 * Deletion is chosen per file by IsApplicable, comparing the file's last write time against the
 * clock. Failures are logged per file and per directory, so one bad entry does not stop the rest
 * of the pass.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    private readonly SourceList<DirectoryInfo> targetDirectories;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesAccessor;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        targetDirectories = new SourceList<DirectoryInfo>();
        // Bind keeps a read-only collection in step with the source list for TargetDirectories;
        // the subscription lives in Anchors and ends when the service is disposed.
        targetDirectories.Connect().Bind(out targetDirectoriesAccessor).Subscribe().AddTo(Anchors);

        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .Select(_ => Unit.Default)
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(
                _ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($@"Timout changed: {CleanupTimeout}, file.ttl: {FileTimeToLive}, Target directories count: {targetDirectories.Count}");
                    }

                    // A null CleanupTimeout makes this comparison false, so null, zero or negative
                    // intervals and an empty directory list all turn the timer off.
                    if (CleanupTimeout > TimeSpan.Zero && targetDirectories.Count > 0)
                    {
                        return Observables.BlockingTimer(CleanupTimeout.Value, "Directory Cleanup Timer");
                    }

                    // Never emits, so while cleanup is off nothing fires, yet Switch still waits
                    // for the next setting or count change.
                    return Observable.Never<long>();
                })
            .Switch()
            .Subscribe(
                _ =>
                {
                    // A null TTL becomes TimeSpan.MaxValue, and no file age can exceed it, so the
                    // pass deletes nothing. ToArray copies the directory list, so the pass works
                    // on a fixed set even if directories are added or removed meanwhile.
                    CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray());
                })
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesAccessor;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set => this.RaiseAndSetIfChanged(ref fileTimeToLive, value);
    }

    public TimeSpan? CleanupTimeout
    {
        get => cleanupTimeout;
        set => this.RaiseAndSetIfChanged(ref cleanupTimeout, value);
    }

    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(
                $@"Adding directory {directory} for cleanup, other directories to be cleaned up:
{targetDirectories.Items.DumpToString()}");
        }

        // Adding changes the count, which makes the constructor's pipeline start a fresh timer.
        targetDirectories.Add(directory);
        return Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(
                        $@"Removing directory {directory} from cleanup, other directories to be cleaned up:
{targetDirectories.Items.DumpToString()}");
                }

                // Removing changes the count as well, so the timer is rebuilt, or turned off once
                // the list is empty.
                targetDirectories.Remove(directory);
            });
    }

    private static void CleanupDirectories(IClock clock, TimeSpan ttl, params DirectoryInfo[] directoryInfos)
    {
        using var timer = new BenchmarkTimer($"Cleanup, TTL: {ttl}", Log);
        try
        {
            if (ttl <= TimeSpan.Zero)
            {
                timer.Step($"Cleanup disabled, timeout: {ttl}");
                return;
            }

            timer.Step($"Removing all files that are older than {ttl.TotalDays:F1} days, {directoryInfos.DumpToString()}");
            foreach (var directoryInfo in directoryInfos)
            {
                timer.Step($"Cleaning up directory {directoryInfo}");
                try
                {
                    // DirectoryInfo caches its state, so Refresh is needed to see a directory
                    // deleted after it was registered.
                    directoryInfo.Refresh();
                    if (!directoryInfo.Exists)
                    {
                        timer.Step($"Skipping {directoryInfo}, directory doesn't exist");
                        continue;
                    }

                    // Files are collected into an array before any deletion, so the total found is
                    // known for the summary step.
                    var enumerableFileInfos = directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var fileInfos = enumerableFileInfos
                        .Where(x => IsApplicable(x, clock, ttl))
                        .ToArray();

                    var totalSizeFreed = 0L;
                    for (var index = 0; index < fileInfos.Length; index++)
                    {
                        var fileInfo = fileInfos[index];
                        try
                        {
                            // Size is read before Delete and added to the total only after Delete
                            // succeeds, so failed files are not counted as freed.
                            var size = fileInfo.Length;
                            fileInfo.Delete();
                            timer.Step($"Removed {directoryInfo} :: {fileInfo.Name} (size: {size}B)");
                            totalSizeFreed += size;
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to free file space for file {fileInfo.Name}", e);
                            timer.Step($"Failed to free file space in directory {directoryInfo}: {fileInfo.Name}): {e.Message}");
                        }
                    }
                    timer.Step($"Directory {directoryInfo} cleanup finished, freed {totalSizeFreed}B, removed {fileInfos.Length} files, found {enumerableFileInfos.Length} files in total");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to cleanup directory {directoryInfo}", e);
                    timer.Step($"Failed to cleanup directory {directoryInfo}: {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to clean up directories", e);
            timer.Step($"Global failure while clening up, error: {e.Message}");
        }
        finally
        {
            timer.Step($"Finished folder cleanup");
        }
    }

    private static bool IsApplicable(FileInfo fileInfo, IClock clock, TimeSpan timeout)
    {
        // Missing and read-only files are never deleted.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || timeout <= TimeSpan.Zero)
        {
            return false;
        }
        // The file's age must be strictly greater: with a 7-day timeout, a file written 8 days ago
        // is deleted, but one written exactly 7 days ago is kept.
        return (clock.UtcNow - fileInfo.LastWriteTimeUtc) > timeout;
    }
}
