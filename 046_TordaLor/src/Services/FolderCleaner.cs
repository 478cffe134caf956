/*
 * Periodically deletes files older than a configured age from a set of registered directories. Any
 * change to FileTimeToLive, CleanupTimeout or the number of directories rebuilds the timer through
 * Switch, so only the latest settings drive cleanup. An unset or non-positive setting, or an empty
 * list, parks the pipeline on Never, which also stops any earlier timer. Each tick passes a
 * snapshot of the directories and the clock to CleanFolders, which walks every file recursively
 * and asks CanDeleteFile whether its last write is older than the TTL. Callers register a
 * directory through AddDirectory and unregister it by disposing the returned handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services
{
    internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
    {
        private static readonly IFluentLog Log = typeof(FolderCleaner).PrepareLogger();

        private readonly SourceList<DirectoryInfo> directories;
        private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public FolderCleaner(IClock clock)
        {
            directories = new SourceList<DirectoryInfo>();
            {
                this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                    .ToUnit()
                    .Merge(directories.Connect().CountChanged().ToUnit())
                    .Select(x =>
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Received settings change, TTL: {CleanupTimeout}, BlockingTimer {FileTimeToLive}, TargetDirectories count: {directories.Count}");
                        }

                        // For example, a 5 minute CleanupTimeout, a 1 day TTL and one directory
                        // start a timer; clearing the TTL switches to Never and cleanup stops.
                        if (CleanupTimeout == null || CleanupTimeout <= TimeSpan.Zero || FileTimeToLive == null || FileTimeToLive <= TimeSpan.Zero || directories.Count <= 0)
                        {
                            return Observable.Never<long>();
                        }

                        return Observables.BlockingTimer(CleanupTimeout.Value, "FolderCleanerService->BlockingTimer");
                    })
                    .Switch()
                    .Subscribe(_ => CleanFolders(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray()))
                    .AddTo(Anchors);
            }

            // Mirrors the source list into the read-only collection exposed by TargetDirectories.
            directories.Connect().Bind(out targetDirectories).Subscribe()
                .AddTo(Anchors);
        }

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            // A notification is raised only when the value actually changes, and that change
            // resets the cleanup timer above.
            set => RaiseAndSetIfChanged(ref fileTimeToLive, value);
        }

        public TimeSpan? CleanupTimeout
        {
            get => cleanupTimeout;
            set => RaiseAndSetIfChanged(ref cleanupTimeout, value);
        }

        public IDisposable AddDirectory(DirectoryInfo path)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Adding directory {path} to the list, have {directories.Items.DumpToString()} already");
            }

            directories.Add(path);
            // The handle removes the same DirectoryInfo instance that was added. If one instance
            // is added twice, each handle removes one occurrence.
            return Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Removing directory {path} to the list, have {directories.Items.DumpToString()}");
                }

                directories.Remove(path);
            });
        }

        private static void CleanFolders(IClock clock, TimeSpan fileTTL, DirectoryInfo[] directories)
        {
            using var bm = new BenchmarkTimer($"Cleaning folders, ttl: {fileTTL}", Log);
            try
            {
                // A zero or negative TTL ends the pass before any directory is touched.
                if (fileTTL <= TimeSpan.Zero)
                {
                    bm.Step($"Invalid parameters -  ttl: {fileTTL}");
                    return;
                }

                bm.Step($"Starting cleanup , ttl {fileTTL.TotalDays}, directories:\n{directories.DumpToString()}");
                for (var i = 0; i < directories.Length; i++)
                {
                    var directory = directories[i];
                    bm.Step($"Checking directory {directory}");
                    try
                    {
                        // Refresh re-reads the directory from disk, because the DirectoryInfo may
                        // be much older than this tick.
                        directory.Refresh();
                        if (!directory.Exists)
                        {
                            bm.Step($"Directory {directory} not found, skipping");
                            continue;
                        }

                        // Files are collected into an array before any deletion, so deleting does
                        // not disturb the enumeration. Subfolders are searched, but folders
                        // themselves are never removed.
                        var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var filesToDelete = allFiles.Where(x => CanDeleteFile(x, clock, fileTTL)).ToArray();

                        var bytesRemoved = default(long);
                        for (var j = 0; j < filesToDelete.Length; j++)
                        {
                            var fileInfo = filesToDelete[j];
                            try
                            {
                                // The size is read before Delete, and it is added to bytesRemoved
                                // only when the delete succeeds.
                                var size = fileInfo.Length;
                                bm.Step($"[Removing] {directory}\\{fileInfo.Name}, file size: {size} bytes");
                                fileInfo.Delete();

                                bytesRemoved += size;
                            }
                            catch (Exception ex)
                            {
                                // A failure on one file is logged, and the loop moves on to the
                                // remaining files.
                                Log.Warn($"Failed to delete file {fileInfo.Name}", ex);
                                bm.Step($"[Error] {directory}\\{fileInfo.Name} - {ex.Message}");
                            }
                        }

                        bm.Step($"{directory} removed {bytesRemoved} bytes, {filesToDelete.Length} files of {allFiles.Length} total");
                    }
                    catch (Exception ex)
                    {
                        // A failure on one directory, for example while enumerating it, skips only
                        // that directory.
                        Log.Warn($"Failed to clean directory {directory}", ex);
                        bm.Step($"[Error] {directory} - {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Unexpected error", ex);
                bm.Step($"Unexpected error: {ex.Message}");
            }
            finally
            {
                bm.Step("Finished cleanup");
            }
        }

        private static bool CanDeleteFile(FileInfo fileInfo, IClock clock, TimeSpan ttl)
        {
            // Missing and read-only files are always kept.
            if (!fileInfo.Exists || fileInfo.IsReadOnly || ttl <= TimeSpan.Zero)
            {
                return false;
            }

            // If it is 10:00 UTC, the last write was at 08:00 and the TTL is 1 hour, the age of 2
            // hours exceeds the TTL and the file is deleted. An age of exactly 1 hour is kept.
            return clock.UtcNow - fileInfo.LastWriteTimeUtc > ttl;
        }
    }
}
