/*
 * Periodically deletes files older than a time-to-live from a set of registered directories.
 * Changes to the time-to-live, the cleanup interval or the number of directories rebuild the
 * schedule, and Switch keeps only the latest one running. When a value is unset or not positive,
 * or no directory is registered, the schedule becomes one that never fires. Each tick takes a
 * snapshot of the directory list and runs a static cleanup. That cleanup walks each directory
 * recursively, picks files by last write time against the clock, deletes them and logs each step
 * through a benchmark timer.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.IO;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

#nullable enable
namespace TordaLor.Services
{
    internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
    {
        private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

        /// <summary>
        /// The mutable list that AddDirectory and its handles change; targetDirectories is the
        /// read-only bound view of it exposed to callers.
        /// </summary>
        private readonly SourceList<DirectoryInfo> targetDirectoriesSource = new SourceList<DirectoryInfo>();
        private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public FolderCleanerService(IClock clock)
        {
            // Bind fills targetDirectories as the source list changes; adding the subscription to
            // Anchors ties its lifetime to this object's disposal.
            targetDirectoriesSource.Connect()
                      .Bind(out targetDirectories)
                      .Subscribe()
                      .AddTo(Anchors);

            // WhenAnyValue also emits the current values on subscription, so the schedule is
            // worked out once during construction, not only on later changes.
            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(targetDirectoriesSource.Connect().CountChanged().ToUnit())
                .Select(_ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Configuration of folder cleanup service changed, refreshing scheduled process. " +
                                         $"Cleanup timeout: {CleanupTimeout}, file ttl: {FileTimeToLive}, target directories: {targetDirectoriesSource.Count}");
                    }

                    // Lifted comparisons with a null nullable yield false, so an unset value
                    // counts the same as zero. For example, with CleanupTimeout null, null > Zero
                    // is false, the negation is true, and no timer is created.
                    if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectoriesSource.Count <= 0)
                    {
                        // Never emits nothing, so after Switch drops the previous timer no cleanup
                        // runs until the configuration changes again.
                        return Observable.Never<long>();
                    }

                    // Each tick calls CleanupCacheFolders with a copy of the directory list made
                    // by ToArray, so Add or Remove during a run cannot change the list being
                    // iterated.
                    return Scaffolding.Observables.BlockingTimer(CleanupTimeout.Value, nameof(CleanupCacheFolders), detectBackwardTimeJump: null);
                })
                .Switch()
                .Subscribe(() => CleanupCacheFolders(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectoriesSource.Items.ToArray()))
                .AddTo(Anchors);
        }

        /// <summary>
        /// Failures are caught at file, directory and whole-run level, so one bad file or folder
        /// does not stop the others, and no exception reaches the timer subscription.
        /// </summary>
        private static void CleanupCacheFolders(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directories)
        {
            using var benchmark = new BenchmarkTimer($"Cleaning up file cache, ttl={fileTimeToLive}", Log);
            try
            {
                if (fileTimeToLive <= TimeSpan.Zero)
                {
                    benchmark.Step($"file time to live is not positive - {fileTimeToLive}");
                    return;
                }

                benchmark.Step($"ttl={fileTimeToLive.TotalDays}, processing {directories.DumpToString()}");
                foreach (var directory in directories)
                {
                    benchmark.Step($"-> processing directory {directory}");

                    try
                    {
                        // Refresh discards cached file-system state, so Exists reflects the
                        // directory as it is now rather than when the DirectoryInfo was created.
                        directory.Refresh();
                        if (!directory.Exists)
                        {
                            benchmark.Step($"-> directory {directory} is missing or inaccessible");
                            continue;
                        }

                        // Materialising the full list before any delete means deletions do not run
                        // during the enumeration, and allFiles.Length gives the total for the
                        // summary line.
                        var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories)
                                                     .ToArray();
                        var filesToDelete = allFiles
                                                     .Where(x => ShouldDeleteFile(x, clock, fileTimeToLive))
                                                     .ToArray();

                        long releasedSpaceBytes = 0;
                        for (int i = 0; i < filesToDelete.Length; i++)
                        {
                            var file = filesToDelete[i];
                            try
                            {
                                // The size is read before Delete because it cannot be read once
                                // the file is gone; a failed delete adds nothing to
                                // releasedSpaceBytes.
                                var fileSize = file.Length;
                                benchmark.Step($"-> directory {directory} deleting file {file.Name} {fileSize} bytes");
                                file.Delete();
                                releasedSpaceBytes += fileSize;
                            }
                            catch (Exception e)
                            {
                                Log.Warn($"Failed to delete file {file.Name}", e);
                                benchmark.Step($"-> directory {directory} failed to delete {file.Name}, error: {e.Message}");
                            }
                        }

                        benchmark.Step($"-> directory {directory} released {releasedSpaceBytes} bytes, deleted {filesToDelete.Length}/{allFiles.Length} files");
                    }
                    catch (Exception e)
                    {
                        Log.Warn($"Failed to find files in {directory}", e);
                        benchmark.Step($"-> directory {directory} is missing or inaccessible, error: {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Unexpected cleanup failure", e);
                benchmark.Step($"Failed to cleanup directories, error: {e.Message}");
            }
            finally
            {
                benchmark.Step("Finished cleanup process");
            }
        }

        private static bool ShouldDeleteFile(FileInfo file, IClock clock, TimeSpan fileTimeToLive)
        {
            // Read-only and missing files are never selected.
            if (!file.Exists || file.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
            {
                return false;
            }

            // The comparison is strict. With a 7-day time-to-live, a file last written 10 days ago
            // is deleted, and one written exactly 7 days ago is kept.
            var timespanFromLastWrite = clock.UtcNow - file.LastWriteTimeUtc;
            return timespanFromLastWrite > fileTimeToLive;
        }

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            set
            {
                // Returning early on an equal value raises no notification, so the timer is not
                // rebuilt needlessly.
                if (Nullable.Equals(FileTimeToLive, value))
                {
                    return;
                }

                fileTimeToLive = value;
                RaisePropertyChanged(nameof(FileTimeToLive));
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
                RaisePropertyChanged(nameof(CleanupTimeout));
            }
        }

        /// <summary>
        /// Adding raises a count change that reschedules cleanup. Disposing the returned handle
        /// removes the directory again, and that count change can stop the timer once the list is
        /// empty.
        /// </summary>
        public IDisposable AddDirectory(DirectoryInfo directory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Adding target directory {directory}, target list: {targetDirectoriesSource.Items.DumpToString()}");
            }
            targetDirectoriesSource.Add(directory);
            return Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Removing target directory {directory}, target list: {targetDirectoriesSource.Items.DumpToString()}");
                }
                targetDirectoriesSource.Remove(directory);
            });
        }
    }
}
