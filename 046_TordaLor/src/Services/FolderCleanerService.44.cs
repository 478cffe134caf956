/*
 * Periodically deletes old files from a set of registered directories. Directories live in a
 * SourceList that is mirrored read-only through TargetDirectories. Any change to FileTimeToLive,
 * CleanupTimeout or the directory count rebuilds a timer, and Switch drops the previous timer so
 * only the latest settings drive cleanup. Each tick passes a snapshot of the directories to
 * CleanupDirectoriesOlderThan, which walks every directory recursively and deletes non-read-only
 * files whose last write is older than the lifetime. AddDirectory hands back a disposable that
 * unregisters the directory, and all subscriptions are tied to Anchors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services
{
    internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
    {
        private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
        private readonly SourceList<DirectoryInfo> directories = new();
        private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public FolderCleanerService(IClock clock)
        {
            // Bind keeps targetDirectories in step with the source list, and the empty Subscribe
            // is what activates that binding for the service's lifetime.
            this
                .directories
                .Connect()
                .Bind(out targetDirectories)
                .Subscribe()
                .AddTo(Anchors);

            // WhenAnyValue also emits the current values on subscription, so the timer decision is
            // made once at construction, not only after the first change.
            this
                .WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(directories.Connect().CountChanged().ToUnit())
                .Select(_ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Changed one of cleanup parameters (cleanupTimeout: {cleanupTimeout}, fileLifetime: {fileTimeToLive}, directories count: {directories.Count}), verifying if background task is required");
                    }

                    // A null, zero or negative timeout or lifetime, or an empty list, yields
                    // Never; through Switch this cancels any running timer. For example, timeout
                    // 10 minutes, lifetime 7 days and one directory give a cleanup every 10
                    // minutes.
                    if (cleanupTimeout is not {TotalMilliseconds: > 0} ||
                        fileTimeToLive is not {TotalMilliseconds: > 0} ||
                        directories.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }

                    // Ticks come at the interval set by the cleanup timeout, and each tick copies
                    // the directory items with ToArray, so later additions or removals do not
                    // affect a cleanup already running.
                    return Observables.BlockingTimer(cleanupTimeout.Value, "Cleanup files");
                })
                .Switch()
                .Subscribe(_ => CleanupDirectoriesOlderThan(clock, fileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray()))
                .AddTo(Anchors);
        }

        /// <summary>
        /// Failures are caught per file, per directory and overall, so one bad file or directory is
        /// logged and skipped while the rest are still processed; the finally step always records
        /// completion.
        /// </summary>
        private static void CleanupDirectoriesOlderThan(IClock clock, TimeSpan fileLifetime, DirectoryInfo[] directories)
        {
            using var benchmark = new BenchmarkTimer($"Cleanup root directories, fileLifetime={fileLifetime}", Log);
            try
            {
                // The timer pipeline already filters out non-positive lifetimes, so this guard
                // only matters for direct calls.
                if (fileLifetime <= TimeSpan.Zero)
                {
                    benchmark.Step($"Non-positive file lifetime {fileLifetime} will be ignored");
                    return;
                }

                benchmark.Step($"Searching for files outdated by {fileLifetime.TotalDays:F2} days, directories: {directories.DumpToString()}");

                // ReSharper disable once ForCanBeConvertedToForeach
                for (var index = 0; index < directories.Length; index++)
                {
                    var directoryInfo = directories[index];
                    benchmark.Step($"Refreshing directory {directoryInfo}");
                    try
                    {
                        directoryInfo.Refresh();
                        if (!directoryInfo.Exists)
                        {
                            benchmark.Step($"Directory {directoryInfo} does not exist");
                            continue;
                        }

                        // The recursive listing is fully materialized before any delete, so
                        // deletions never happen during enumeration, and the total count is
                        // available for the summary log.
                        var allFiles = directoryInfo.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                        var outdatedFiles = allFiles
                            .Where(x => IsOutdatedFile(x, clock, fileLifetime))
                            .ToArray();
                        long totalSizeRemoved = 0;
                        for (var fileIndex = 0; fileIndex < outdatedFiles.Length; fileIndex++)
                        {
                            var fileInfo = outdatedFiles[fileIndex];
                            try
                            {
                                // Length is read before Delete so the size of the file being
                                // removed is known for the total.
                                var fileSize = fileInfo.Length;
                                benchmark.Step($"Deleting outdated file {directoryInfo}/{fileInfo.Name} (size: {fileSize})");
                                fileInfo.Delete();
                                // The size is added only after Delete returns, so failed deletions
                                // do not count toward the removed total.
                                totalSizeRemoved += fileSize;
                            }
                            catch (Exception e)
                            {
                                Log.Warn($"[{nameof(FolderCleanerService)}] Failed to delete file {fileInfo.Name}", e);
                                benchmark.Step($"Deleting file from {directoryInfo}/{fileInfo.Name} failed: {e.Message}");
                            }
                        }

                        benchmark.Step($"Done deleting from directory {directoryInfo}, removed file: {totalSizeRemoved}, out of {outdatedFiles.Length} outdated and total {allFiles.Length} files");
                    }
                    catch (Exception e)
                    {
                        Log.Warn($"Failed to cleanup {directoryInfo}", e);
                        benchmark.Step($"Failed to cleanup {directoryInfo}: {e.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to cleanup directories", ex);
                benchmark.Step("Cleanup failed: " + ex.Message);
            }
            finally
            {
                benchmark.Step("Cleanup completed");
            }
        }

        /// <summary>
        /// Age is compared with a strict greater-than: with a 7-day lifetime, a file written
        /// exactly 7 days before UtcNow is kept, and one written a second earlier is deleted.
        /// </summary>
        private static bool IsOutdatedFile(FileInfo fileInfo, IClock clock, TimeSpan maxAllowedLifetime)
        {
            if (!fileInfo.Exists)
            {
                return false;
            }

            // Read-only files are never treated as outdated, so they are never deleted.
            if (fileInfo.IsReadOnly || maxAllowedLifetime <= TimeSpan.Zero)
            {
                return false;
            }
            
            return clock.UtcNow - fileInfo.LastWriteTimeUtc > maxAllowedLifetime;
        }
        
        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;
        
        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            // RaiseAndSetIfChanged notifies only when the value actually changes, so setting the
            // same value again does not restart the timer.
            set => RaiseAndSetIfChanged(ref fileTimeToLive, value);
        }

        public TimeSpan? CleanupTimeout
        {
            get => cleanupTimeout;
            set => RaiseAndSetIfChanged(ref cleanupTimeout, value);
        }
        
        /// <summary>
        /// Registration is not deduplicated: adding the same DirectoryInfo twice means it is
        /// cleaned twice per tick, and each returned disposable removes one occurrence of that same
        /// instance.
        /// </summary>
        public IDisposable AddDirectory(DirectoryInfo directoryInfo)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Adding directory {directoryInfo} to {directories.Items.DumpToString()}");
            }

            this.directories.Add(directoryInfo);
            return Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Removing directory {directoryInfo} from {directories.Items.DumpToString()}");
                }

                directories.Remove(directoryInfo);
            });
        }
    }
}
