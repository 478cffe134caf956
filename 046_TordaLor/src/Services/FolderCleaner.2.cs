/*
 * Periodically deletes old files from a set of registered directories. Directories are added
 * through AddDirectory, whose returned handle removes them again, and the SourceList is bound into
 * a read-only collection that callers can observe. Any change to FileTimeToLive, CleanupTimeout or
 * the directory count builds a new timer, and Switch drops the previous one so only the latest
 * settings drive cleanup. Each tick copies the directory list and runs CleanupDirectories, which
 * walks every file recursively and deletes those last written longer ago than the TTL. Failures
 * are logged per file and per directory rather than thrown.
 */
using System;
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

internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Logger = typeof(FolderCleaner).PrepareLogger();
    private readonly SourceList<DirectoryInfo> targetDirectories = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesSnapshot;

    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleaner(IClock clock)
    {
        // Binding keeps targetDirectoriesSnapshot in step with the SourceList; the subscription
        // lives in Anchors, so it ends when this object is disposed.
        targetDirectories.Connect()
            .Bind(out var onTargetDirectoriesChanged)
            .Subscribe()
            .AddTo(Anchors);
            
        targetDirectoriesSnapshot = onTargetDirectoriesChanged;
            
        this.WhenAnyValue(
                x => x.FileTimeToLive,
                x => x.CleanupTimeout)
            .ToUnit()
            .Merge(targetDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.Debug($"Recreating timer - [settings] Timeout: {CleanupTimeout}, TTL: {FileTimeToLive}, target directories: {targetDirectories.Count}");
                }
                // Missing or non-positive settings, or an empty directory list, give a Never
                // observable, so no cleanup runs until a later change makes every value valid. For
                // example, a CleanupTimeout of zero stops cleanup entirely.
                if (CleanupTimeout == null || CleanupTimeout <= TimeSpan.Zero || (FileTimeToLive == null || FileTimeToLive <= TimeSpan.Zero) || targetDirectories.Count <= 0)
                {
                    return Observable.Never<long>();
                }

                return Observables.BlockingTimer(CleanupTimeout.Value);
            })
            .Switch()
            .Subscribe(_ =>
            {
                // Items are copied to an array so that one run works on a fixed list even if
                // directories are added or removed meanwhile. A timer exists only while
                // FileTimeToLive is positive; with the MaxValue fallback no file could ever count
                // as outdated.
                CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesSnapshot;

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

    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Logger.IsDebugEnabled)
        {
            Logger.Debug($"Add directory: {directory}, all dirs: {targetDirectories.Items.DumpToString()}");
        }
        targetDirectories.Add(directory);
        // Disposing the handle removes the directory, which changes the count and so rebuilds or
        // stops the timer.
        return Disposable.Create(() =>
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug($"Remove directory: {directory}, all dirs: {targetDirectories.Items.DumpToString()}");
            }
            targetDirectories.Remove(directory);
        });
    }
        
    private static void CleanupDirectories(IClock clock, TimeSpan timeToLive, DirectoryInfo[] directoryInfos)
    {
        using var performanceCounter = new BenchmarkTimer($"Cleanup directories: {timeToLive}", Logger);
        try
        {
            // Guards direct calls, since this method does not rely on the caller having checked
            // the TTL.
            if (timeToLive <= TimeSpan.Zero)
            {
                performanceCounter.Step($"Invalid timeToLive: {timeToLive}");
                return;
            }

            performanceCounter.Step($"Trying to cleanup with settings: {timeToLive.TotalDays:F1} ttl, dirs: {directoryInfos.DumpToString()}");
            foreach (var targetDirectory in directoryInfos)
            {
                performanceCounter.Step($"[{targetDirectory}] Processing directory");
                try
                {
                    // Refresh re-reads the directory from disk, so Exists is current rather than
                    // left over from an earlier run.
                    targetDirectory.Refresh();
                    if (!targetDirectory.Exists)
                    {
                        performanceCounter.Step($"Directory not found: {targetDirectory}");
                        continue;
                    }

                    // Files are listed up front so the total can be reported and deleting files
                    // does not disturb the enumeration.
                    var allFiles = targetDirectory.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var filesToBeDeleted = allFiles.Where(x => IsFileOutdated(x, clock, timeToLive)).ToArray();
                                
                    long bytesCleared = 0;
                    for (var fileIdx = 0; fileIdx < filesToBeDeleted.Length; fileIdx++)
                    {
                        var fileInfo = filesToBeDeleted[fileIdx];
                        try
                        {
                            // Length is read before Delete, so bytesCleared counts only files that
                            // were actually removed.
                            var length = fileInfo.Length;
                            fileInfo.Delete();
                            bytesCleared += length;
                            performanceCounter.Step($"[{targetDirectory}] Removed file: {fileInfo.Name} ({length} bytes)");
                        }
                        catch (Exception ex)
                        {
                            Logger.Warn($"Failed to delete: {fileInfo.Name}", ex);
                            performanceCounter.Step($"[{targetDirectory}] Failed to delete: {fileInfo.Name}. Ex: {ex.Message}");
                        }
                    }

                    performanceCounter.Step($"[{targetDirectory}] Removed {bytesCleared} bytes in {filesToBeDeleted.Length} (of {allFiles.Length}) files");
                }
                catch (Exception ex)
                {
                    Logger.Warn($"Failed to cleanup: {targetDirectory}", ex);
                    performanceCounter.Step($"[{targetDirectory}] Failed to cleanup. Ex: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Warn("Failed to cleanup directories", ex);
            performanceCounter.Step("Failed to cleanup directories. Ex: " + ex.Message);
        }
        finally
        {
            performanceCounter.Step("Cleanup completed");
        }
    }

    private static bool IsFileOutdated(FileInfo fileInfo, IClock clock, TimeSpan timeToLive)
    {
        // Missing and read-only files are never treated as outdated. With a TTL of 7 days, a file
        // last written 8 days ago is deleted. One written exactly 7 days ago is kept, because the
        // comparison is strictly greater.
        if (!fileInfo.Exists || fileInfo.IsReadOnly || timeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        return clock.UtcNow - fileInfo.LastWriteTimeUtc > timeToLive;
    }
}
