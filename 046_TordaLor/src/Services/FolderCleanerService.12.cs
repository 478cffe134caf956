/*
 * Deletes files older than a time-to-live from a set of registered directories, including their
 * subdirectories, on a timer. AddDirectory registers a directory and returns a handle that removes
 * it again, and the list is exposed read-only through a bound collection. Any change to
 * FileTimeToLive, CleanupTimeout or the directory count rebuilds the schedule: a new timer
 * replaces the previous one, or nothing runs when either value is not positive or the list is
 * empty. Each timer emission snapshots the directories and runs Cleanup, which logs every step and
 * keeps going after a file or directory fails. Subscriptions are added to Anchors, so they end
 * when the service is disposed.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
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
        /// Mutable source of registered directories. It may hold the same directory more than once,
        /// and each add or remove changes its count, which reschedules cleanup.
        /// </summary>
        private readonly SourceList<DirectoryInfo> targetDirectories = new();
        private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesSafe;
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesSafe;
        
        public FolderCleanerService(IClock clock)
        {
            // The out variable is a local that shadows the field. It is stored at the end of the
            // constructor, so TargetDirectories returns null until then.
            targetDirectories.Connect()
                .Bind(out var targetDirectoriesSafe)
                .Subscribe()
                .AddTo(Anchors);
            
            // WhenAnyValue emits the current values on subscription, so a schedule is decided
            // immediately, and the merged count stream reschedules whenever directories are added
            // or removed.
            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(targetDirectories.Connect().CountChanged().ToUnit())
                .Select(x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{nameof(Cleanup)}, cleanupTimeout: {CleanupTimeout}, fileTimeToLive: {FileTimeToLive}, attempting for {targetDirectories.Count} folders");
                    }
                    var cleanupTimeout = CleanupTimeout;
                    // The negated comparisons also cover null, because a lifted comparison with
                    // null is false. For example, a null or zero CleanupTimeout yields Never,
                    // which stops any running timer.
                    if (!(cleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectories.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }

                    return Observables.BlockingTimer(cleanupTimeout.Value, "Testing cleanup timeout");
                })
                .Switch()
                .Subscribe(() =>
                {
                    // The directories are copied to an array so that adds or removes during a run
                    // do not affect the enumeration.
                    Cleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray());                        
                })
                .AddTo(Anchors);

            this.targetDirectoriesSafe = targetDirectoriesSafe;
        }

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            set
            {
                // Raising only on a real change avoids rebuilding the timer when the same value is
                // assigned again.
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

        private static void Cleanup(IClock clock, TimeSpan ttl, DirectoryInfo[] directories)
        {
            using var timer = new BenchmarkTimer($"Cleanup by interval {ttl}", Log);
            try
            {
                if (ttl <= TimeSpan.Zero)
                {
                    timer.Step($"Cleanup will be skipped due to zero timeout {ttl}");
                    return;
                }

                timer.Step($"Cleanup is enabled, timeout {ttl.TotalDays} days, path: {directories.DumpToString()}");

                foreach (var directory in directories)
                {
                    timer.Step($"[{directory}] Cleaning up directory");
                    try
                    {
                        // Refresh reloads cached file-system state, so Exists reflects the disk at
                        // cleanup time.
                        directory.Refresh();
                        if (!directory.Exists)
                        {
                            timer.Step($"Directory {directory} does not exist, skipping it");
                            continue;
                        }

                        // The full recursive list is materialized before anything is deleted, so
                        // deletions never alter an active enumeration.
                        var files = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var filesForDeletion = files.Where(file => ShouldBeDeleted(file, clock, ttl)).ToArray();
                        long size = 0;
                        for (var index = 0; index < filesForDeletion.Length; index++)
                        {
                            var fileInfo = filesForDeletion[index];
                            try
                            {
                                // The size is read before deletion. The total counts only files
                                // that were actually removed.
                                var fileSize = fileInfo.Length;
                                fileInfo.Delete();
                                timer.Step($"[{directory}] Deleted file {fileInfo.Name}, size: {fileSize} bytes");
                                size += fileSize;
                            }
                            catch (Exception ex)
                            {
                                Log.Warn("Failed to delete file " + fileInfo.Name, ex);
                                timer.Step($"[{directory}] Failed to delete file {fileInfo.Name}: {ex.Message}");
                            }
                        }
                        timer.Step($"[{directory}] Done, total size of deleted files: {size}, files candidates for deletion: {filesForDeletion.Length}, total files scanned: {files.Length} files");
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"Failed to refresh directory {directory}", ex);
                        timer.Step($"[{directory}] Failed to refresh directory: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Error during cleanup", ex);
                timer.Step("Error during cleanup: " + ex.Message);
            }
            finally
            {
                timer.Step("Cleanup finished");
            }
        }

        private static bool ShouldBeDeleted(FileInfo file, IClock clock, TimeSpan ttl)
        {
            // Missing or read-only files are never deleted.
            if (!file.Exists || file.IsReadOnly || ttl <= TimeSpan.Zero)
            {
                return false;
            }

            // A strict comparison is used. With now at 10:00, a last write at 08:00 and a ttl of 1
            // hour, the age is 2 hours, which exceeds 1 hour, so the file is deleted. A file
            // exactly 1 hour old is kept.
            return clock.UtcNow - file.LastWriteTimeUtc > ttl;
        }

        public IDisposable AddDirectory(DirectoryInfo directory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Adding directory {directory} to cleanup job, current items:{targetDirectories.Items.DumpToString()}");
            }
            targetDirectories.Add(directory);
            // Disposing the handle removes one matching entry, which again changes the count and
            // reschedules cleanup.
            return Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Removing directory {directory} from cleanup job, current items:{targetDirectories.Items.DumpToString()}");
                }
                targetDirectories.Remove(directory);
            });
        }
    }
}
