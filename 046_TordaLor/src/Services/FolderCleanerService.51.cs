/*
 * Deletes files that are older than a configured age from a set of registered directories, on a
 * timer. The constructor merges changes to FileTimeToLive, CleanupTimeout and the directory count
 * into one stream. Each change builds a new timer, and Switch drops the previous one, so the timer
 * restarts whenever the settings or the directory list change. Each timer tick takes a snapshot of
 * the directories and passes it to CleanFolders. CleanFolders uses IsExpired to decide which files
 * to delete. AddDirectory registers a directory and returns a handle; disposing the handle
 * unregisters that directory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    /// <summary>
    /// Mutable list of directories to clean; AddDirectory and its returned handles are what change
    /// it.
    /// </summary>
    private readonly SourceList<DirectoryInfo> targetDirectoriesSource = new();
    /// <summary>
    /// Read-only view of targetDirectoriesSource, kept in sync by the Bind subscription in the
    /// constructor.
    /// </summary>
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    public FolderCleanerService(
        IClock clock)
    {
        targetDirectoriesSource.Connect()
            .Bind(out var ttt)
            .Subscribe()
            .AddTo(Anchors);

        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectoriesSource.Connect().CountChanged().ToUnit())
            .Select(
                x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(
                            $"Configuring folder cleanup - cleanupTimeout: {CleanupTimeout}, fileTimeToLive: {FileTimeToLive}, directories: {targetDirectoriesSource.Count}");
                    }
                    var someCleanupTimeout = CleanupTimeout;
                    // A lifted comparison with null yields false, so the explicit null test is
                    // what rules out an unset timeout here.
                    if (someCleanupTimeout <= TimeSpan.Zero || someCleanupTimeout == null)
                    {
                        return Observable.Never<long>();
                    }

                    var someFileTimeToLive = FileTimeToLive;
                    // Without a positive TTL or at least one directory there is nothing to do, so
                    // no timer is created at all.
                    if (someFileTimeToLive == null || someFileTimeToLive <= TimeSpan.Zero || targetDirectoriesSource.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }

                    someCleanupTimeout = CleanupTimeout;
                    return Scaffolding.Observables.BlockingTimer(someCleanupTimeout.Value, nameof(FolderCleanerService));
                })
            .Switch()
            .Subscribe(
                () =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(
                            $"Triggered folder cleanup - cleanupTimeout: {CleanupTimeout}, fileTimeToLive: {FileTimeToLive}, directories: {targetDirectoriesSource.Count}");
                    }

                    // ToArray takes a snapshot, so directories added or removed during a cleanup
                    // do not change the loop. A null TTL becomes MaxValue, and with that no file
                    // can count as expired.
                    CleanFolders(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray());
                })
            .AddTo(Anchors);

        targetDirectories = ttt;
    }

    private static void CleanFolders(IClock clock, TimeSpan liveTime, DirectoryInfo[] dirs)
    {
        using var benchmark = new BenchmarkTimer($"[FolderCleaner] Cleanup folders: {liveTime}", Log);
        // The try blocks are nested in three levels. A file that fails to delete is skipped, a
        // directory that fails stops only that directory, and the outer catch handles anything
        // else.
        try
        {
            if (liveTime <= TimeSpan.Zero)
            {
                benchmark.Step($"Removing file live time, targetTime: {liveTime}");
                return;
            }

            benchmark.Step($"Removing outdated files targetTime: {liveTime.TotalDays:F1} days, targetDirs: {dirs.DumpToString()}");
            foreach (var dirInfo in dirs)
            {
                benchmark.Step($"Removing outdated files in {dirInfo}");
                try
                {
                    // Refresh re-reads the directory's state, so a directory deleted since it was
                    // registered is reported and skipped.
                    dirInfo.Refresh();
                    if (!dirInfo.Exists)
                    {
                        benchmark.Step($"Not found, skipping {dirInfo}");
                        continue;
                    }

                    // All files in the tree are collected before filtering, so the summary line
                    // can report both the deleted count and the total.
                    var allFiles = dirInfo.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var files = allFiles.Where(file => IsExpired(file, clock, liveTime)).ToArray();
                    long totalSize = 0;
                    for (var i = 0; i < files.Length; i++)
                    {
                        var fileInfo = files[i];
                        try
                        {
                            // The size is read before deleting, because after the delete the file
                            // cannot be measured for the total.
                            var size = fileInfo.Length;
                            fileInfo.Delete();
                            benchmark.Step($"Removed file in {dirInfo}:{fileInfo.Name}, size: {size} bytes");
                            totalSize += size;
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to remove file {fileInfo.Name}", e);
                            benchmark.Step($"Failed to remove file in {dirInfo}:{fileInfo.Name}, reason: {e.Message}");
                        }
                    }

                    benchmark.Step($"Removed outdated files in {dirInfo}, size: {totalSize} bytes in {files.Length} files files from {allFiles.Length} files");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to cleanup folder {dirInfo}", e);
                    benchmark.Step($"Failed to cleanup folder {dirInfo}, reason: {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Failed to cleanup folders", e);
            benchmark.Step("Failed to cleanup folders, reason: " + e.Message);
        }
        finally
        {
            benchmark.Step("Folder cleanup finished");
        }
    }

    private static bool IsExpired(FileInfo fileInfo, IClock clock, TimeSpan liveTime)
    {
        // Missing and read-only files are never treated as expired.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || liveTime <= TimeSpan.Zero)
        {
            return false;
        }

        // The file's age is now minus its last write time. Example: with a TTL of 7 days, a file
        // written 10 days ago is expired, while a file exactly 7 days old is not, because the test
        // is strict.
        var remainingTime = clock.UtcNow - fileInfo.LastWriteTimeUtc;
        return remainingTime > liveTime;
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
    /// Adds one entry per call, so adding the same directory twice gives two entries. Each handle
    /// removes one of them when disposed. Both adding and removing change the count, which restarts
    /// the timer.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding folder for clean {directory}, current: {targetDirectoriesSource.Items.DumpToString()}");
        }
        targetDirectoriesSource.Add(directory);
        return Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Removing folder for clean {directory}, current: {targetDirectoriesSource.Items.DumpToString()}");
                }
                targetDirectoriesSource.Remove(directory);
            });
    }
}
