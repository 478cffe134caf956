/*
 * Periodically deletes files older than a configured age from a set of registered directories.
 * Callers register directories through AddDirectory and unregister them by disposing the handle it
 * returns. Any change to the timeout, the time-to-live or the directory count rebuilds a timer,
 * and Switch drops the previous timer so only the latest settings drive cleanups. Each tick
 * snapshots the directory list and runs a recursive sweep that deletes writable files last written
 * longer ago than the time-to-live. Failures for a single file or directory are logged and
 * skipped.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services
{
    internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
    {
        private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

        /// <summary>
        /// The single mutable list of directories; it feeds both the bound read-only collection and
        /// the count-change trigger below.
        /// </summary>
        private readonly SourceList<DirectoryInfo> directoriesSource = new();
        
        private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;
        
        public FolderCleanerService(IClock clock)
        {
            // Keeps targetDirectories in step with the source list; the subscription lives until
            // Anchors is disposed.
            directoriesSource
                .Connect()
                .Bind(out targetDirectories)
                .Subscribe()
                .AddTo(Anchors);

            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(directoriesSource.Connect().CountChanged().ToUnit())
                .Select(
                    _ =>
                    {
                        Log.Debug($"Cleanup options: Timeout: {CleanupTimeout}, TTL: {FileTimeToLive}, directories: {directoriesSource.Count}");
                        // The negated comparisons also treat null as disabled, because a lifted
                        // comparison with null yields false. For example, a null CleanupTimeout
                        // makes "null > Zero" false, so the condition holds. Observable.Never then
                        // leaves Switch with nothing to emit until a setting or the count changes
                        // again.
                        if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || directoriesSource.Count <= 0)
                        {
                            return Observable.Never<long>();
                        }

                        // Value cannot throw here because the check above ruled out null. On each
                        // tick the subscriber reads the current TTL and copies the directory items
                        // into an array, so registrations changing mid-sweep do not affect that
                        // sweep.
                        return CleanupTimeout.Value.BlockingTimer("Cleanup", null);
                    })
                .Switch()
                .Subscribe(() => PerformFocusedCleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, directoriesSource.Items.ToArray()))
                .AddTo(Anchors);
        }

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            set
            {
                // Skips the notification when the value is unchanged, so listeners such as the
                // timer pipeline only see real changes.
                if (Equals(FileTimeToLive, value))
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
                if (Equals(CleanupTimeout, value))
                {
                    return;
                }

                cleanupTimeout = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each call adds one entry, even for a directory already present. The returned handle
        /// removes that entry when disposed, which is the only way to unregister it.
        /// </summary>
        public IDisposable AddDirectory(DirectoryInfo directory)
        {
            Log.Debug($"Registering new dir: {directory}\n" +
                      $"Current directories: {directoriesSource.Items.DumpToString()}");
            directoriesSource.Add(directory);

            return Disposable.Create(() =>
            {
                Log.Debug($"Unregistering directory: {directory}\n" +
                          $"Current directories: {directoriesSource.Items.DumpToString()}");
                directoriesSource.Remove(directory);
            });
        }
        
        private static void PerformFocusedCleanup(IClock clock, TimeSpan ttl, DirectoryInfo[] directories)
        {
            using var benchmark = new BenchmarkTimer($"Performing TTL-focused cleanup {ttl}", Log);

            try
            {
                // The constructor's pipeline never passes a non-positive TTL. This guard covers
                // any other caller.
                if (ttl <= TimeSpan.Zero)
                {
                    benchmark.Step($"Cleanup is disabled (TTL: {ttl})");
                    return;
                }

                benchmark.Step($"Perform cleanup, ttl: {ttl.TotalDays} days, directories: {directories.DumpToString()}");

                foreach (var targetDirectory in directories)
                {
                    benchmark.Step($"Iterating directory: {targetDirectory}");

                    try
                    {
                        // Refresh discards cached state so Exists reflects the disk now, not when
                        // the DirectoryInfo was created or last read.
                        targetDirectory.Refresh();

                        if (!targetDirectory.Exists)
                        {
                            benchmark.Step($"Directory {targetDirectory} does not exist");
                            continue;
                        }

                        // The whole recursive listing is materialized first. An enumeration
                        // failure, such as an unreadable subfolder, therefore lands in the
                        // directory-level catch before any file in that directory is deleted.
                        var allFiles = targetDirectory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var filesToClean = allFiles
                            .Where(x => IsTimeToDie(x, clock, ttl))
                            .ToArray();

                        // Only counts bytes of files whose Delete call returned without throwing.
                        long totalBytesCleaned = 0;
                        
                        for (var i = 0; i < filesToClean.Length; i++)
                        {
                            var file = filesToClean[i];
                            try
                            {
                                // Length is read before Delete because the size cannot be read
                                // once the file is gone.
                                var size = file.Length;
                                benchmark.Step($"Found a file for cleanup in {targetDirectory}: {file.Name}, size: {size}");
                                file.Delete();
                                totalBytesCleaned += size;
                            }
                            catch (Exception e)
                            {
                                Log.Warn($"Failed to delete file: {file.Name}", e);
                                benchmark.Step($"Failed to delete from {targetDirectory} file: {file.Name} ({e.Message})");
                            }
                        }
                        
                        benchmark.Step($"Cleanup for {targetDirectory} for {totalBytesCleaned} bytes from {filesToClean.Length}/{allFiles.Length} files");
                    }
                    catch (Exception e)
                    {
                        Log.Warn($"Failed to iterate directory: {targetDirectory}", e);

                        benchmark.Step($"Failed to iterate directory: {targetDirectory} ({e.Message})");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Failed to perform cleanup", e);
                benchmark.Step($"Error during cleanup - {e.Message}");
            }
            finally
            {
                benchmark.Step("Cleanup done");
            }
        }

        /// <summary>
        /// Example: with a TTL of 7 days, a file last written 8 days ago is selected. A file
        /// written exactly 7 days ago is kept, because the comparison is strict. Missing and
        /// read-only files are never selected.
        /// </summary>
        private static bool IsTimeToDie(FileInfo fileInfo, IClock clock, TimeSpan ttl)
        {
            if (!fileInfo.Exists)
            {
                return false;
            }

            if (fileInfo.IsReadOnly)
            {
                return false;
            }

            if (ttl <= TimeSpan.Zero)
            {
                return false;
            }

            return clock.UtcNow - fileInfo.LastWriteTimeUtc > ttl;
        }
    }
}
