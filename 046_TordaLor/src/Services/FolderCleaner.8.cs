/*
 * Deletes files older than a time-to-live from a set of registered directories when a timer fires.
 * Directories go into a DynamicData source list, a read-only collection mirrors it, and disposing
 * the handle from AddDirectory removes the directory again. Any change to the TTL, the timeout or
 * the directory count reschedules: Switch drops the pending timer and starts a new BlockingTimer,
 * or waits forever when a setting is missing or non-positive or no directory is registered. When
 * the timer fires, the current directory list is copied and every file beneath each directory is
 * checked against the injected clock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace TordaLor.Services;

internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleaner).PrepareLogger();
    private readonly SourceList<DirectoryInfo> sourceList;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleaner(IClock clock)
    {
        sourceList = new SourceList<DirectoryInfo>();
        // Bind keeps targetDirectories in step with sourceList, and the subscription lives in
        // Anchors so it ends when this object is disposed.
        sourceList.Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        // Both triggers are reduced to Unit so that a settings change or a count change starts the
        // same rescheduling step.
        Observable.Merge(
                this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout).ToUnit(),
                sourceList.Connect().CountChanged().ToUnit()
            )
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(
                        $"Scheduling cleanup, CleanupTimeout: {CleanupTimeout}, TTL: {FileTimeToLive}, Dirs: {sourceList.Count}"
                    );
                }

                var timeout = CleanupTimeout;
                // Lifted comparisons with null give false, so a null CleanupTimeout or
                // FileTimeToLive also lands here; for example, timeout null makes timeout > Zero
                // false, the negation true, and no timer is scheduled.
                if (!(timeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || sourceList.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                // Because Switch unsubscribes from the previous inner sequence, each new setting
                // or directory restarts the countdown from zero rather than adding a second timer.
                return Observables.BlockingTimer(timeout.Value, $"Cleanup in {nameof(FolderCleaner)}");
            })
            .Switch()
            .Subscribe(() => CleanupDirectoriesImpl(clock, FileTimeToLive ?? TimeSpan.MaxValue, sourceList.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            // Skipping equal values matters here, since every PropertyChanged raised would restart
            // the cleanup countdown.
            if (Nullable.Equals(FileTimeToLive, value))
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
            if (Nullable.Equals(CleanupTimeout, value))
            {
                return;
            }

            cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The returned handle removes this same DirectoryInfo instance, and both adding and removing
    /// change the count and reschedule the cleanup.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory {directoryInfo} -> {sourceList.Items.DumpToString()}");
        }

        sourceList.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory {directoryInfo} -> {sourceList.Items.DumpToString()}");
            }

            sourceList.Remove(directoryInfo);
        });
    }

    private static void CleanupDirectoriesImpl(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directoryInfos)
    {
        using var timer = new BenchmarkTimer($"Cleanup target directories, fileTimeToLive: {fileTimeToLive}", Log);
        try
        {
            // FileTimeToLive falls back to TimeSpan.MaxValue when null, which passes this check,
            // but no file age can exceed MaxValue, so nothing would be deleted.
            if (fileTimeToLive <= TimeSpan.Zero)
            {
                timer.Step($"Files TTL is non-positive, skipping cleanup: {fileTimeToLive}");
                return;
            }

            timer.Step($"Cleaning up {fileTimeToLive.TotalDays}d of files from {directoryInfos.DumpToString()}");
            Func<FileInfo, bool> isOldEnough = (fileInfo) => ShouldBeDeleted(fileInfo, clock, fileTimeToLive);

            foreach (var directoryInfo in directoryInfos)
            {
                timer.Step($"Cleaning up directory {directoryInfo}");
                try
                {
                    // Refresh discards cached file system state so Exists reflects the directory
                    // as it is now.
                    directoryInfo.Refresh();
                    if (!directoryInfo.Exists)
                    {
                        timer.Step($"Directory does not exist, skipping cleanup: {directoryInfo}");
                        continue;
                    }

                    // The recursive listing is materialized before any deletion so removing files
                    // does not disturb the enumeration, and allFiles.Length gives the total
                    // reported below.
                    var allFiles = directoryInfo
                        .EnumerateFiles("*", SearchOption.AllDirectories)
                        .ToArray();

                    var filesToDelete = allFiles
                        .Where(isOldEnough)
                        .ToArray();

                    long totalBytes = 0;
                    for (var i = 0; i < filesToDelete.Length; i++)
                    {
                        var fileInfo = filesToDelete[i];
                        try
                        {
                            var fileLength = fileInfo.Length;
                            fileInfo.Delete();
                            // Bytes are added only after Delete succeeds, so a file that fails to
                            // delete is not counted as freed.
                            totalBytes += fileLength;
                            timer.Step($"Removed from {directoryInfo}: {fileInfo.Name} ({fileLength} bytes)");
                        }
                        catch (Exception ex)
                        {
                            // A failure on one file is logged and the loop moves on to the next
                            // file.
                            Log.Warn($"Failed to delete file {fileInfo.Name}", ex);
                            timer.Step($"Failed to remove from {directoryInfo}: {fileInfo.Name}, error: {ex.Message}");
                        }
                    }

                    timer.Step($"Cleanup for {directoryInfo} completed, {totalBytes} freed, removed {filesToDelete.Length}/{allFiles.Length} files");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to cleanup directory {directoryInfo}", ex);
                    timer.Step($"Failed to cleanup files in dir {directoryInfo}: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Error when cleaning directories", ex);
            timer.Step($"Error when doing the cleanup: {ex.Message}");
        }
        finally
        {
            timer.Step("Cleanup finished");
        }
    }

    private static bool ShouldBeDeleted(FileInfo fileInfo, IClock clock, TimeSpan fileTimeToLive)
    {
        // Missing and read-only files are kept regardless of age.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        // The comparison is strict: with a 7-day TTL, a file last written 8 days ago is deleted,
        // while one written exactly 7 days ago is kept.
        return clock.UtcNow - fileInfo.LastWriteTimeUtc > fileTimeToLive;
    }
}
