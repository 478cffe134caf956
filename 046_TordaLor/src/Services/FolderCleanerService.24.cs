/*
 * Periodically deletes old files from a set of watched directories. Callers register directories
 * with AddDirectory and set FileTimeToLive and CleanupTimeout. Any change to either property or to
 * the directory count rebuilds the timer pipeline in the constructor. Each tick runs StaticCleanup
 * on a snapshot of the directories, and IsFileQualifiedForCleanup decides per file whether it is
 * old enough to delete.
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
    internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
    {
        private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

        /// <summary>
        /// Mutable source of the tracked directories; targetDirectoriesExposed is its read-only
        /// bound mirror for callers.
        /// </summary>
        private readonly SourceList<DirectoryInfo> targetDirectories = new SourceList<DirectoryInfo>();
        private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesExposed;

        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;
        
        public FolderCleanerService(
            IClock clock)
        {
            // Keeps targetDirectoriesExposed in sync with targetDirectories; the subscription is
            // kept in Anchors alongside the timer pipeline.
            targetDirectories
                .Connect()
                .Bind(out targetDirectoriesExposed)
                .Subscribe()
                .AddTo(Anchors);

            // Any change to either property, or to the number of tracked directories, produces a
            // signal that re-evaluates which timer, if any, should run.
            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(targetDirectories.Connect().CountChanged().ToUnit())
                .Select(_ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"CleanupTimeout modified, new value: {CleanupTimeout}, FileTimeToLive: {FileTimeToLive}, target directories: {targetDirectories.Count}");
                    }

                    // With no timeout, a non-positive timeout or no directories, Observable.Never
                    // keeps cleanup idle. Switch drops the previous inner timer whenever a new one
                    // is selected, so every change restarts timing from zero.
                    return CleanupTimeout == null || CleanupTimeout <= TimeSpan.Zero || targetDirectories.Count <= 0
                        ? Observable.Never<long>()
                        : Observables.BlockingTimer(CleanupTimeout.Value);
                }).Switch()
                .Subscribe(() =>
                {
                    // Items are copied to an array so later list changes do not affect a running
                    // cleanup. A null FileTimeToLive becomes TimeSpan.MaxValue, which no file age
                    // can exceed, so nothing is deleted.
                    StaticCleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray());
                })
                .AddTo(Anchors);
        }

        /// <summary>
        /// Read-only view bound in the constructor from targetDirectories.
        /// </summary>
        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesExposed;

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            set
            {
                // Skips equal values so the cleanup timer is not restarted needlessly.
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
                // Same guard as FileTimeToLive: setting the current value does not reset the
                // timer.
                if (Equals(CleanupTimeout, value))
                {
                    return;
                }
                cleanupTimeout = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Returns a handle whose disposal stops tracking the directory; Disposable.Create runs the
        /// removal at most once.
        /// </summary>
        public IDisposable AddDirectory(DirectoryInfo directory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Adding directory tracking for folder {directory}, current tracking directories: {targetDirectories.Items.DumpToString()}");
            }
            
            targetDirectories.Add(directory);
            return Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Removing directory tracking for folder {directory}, current tracking directories: {targetDirectories.Items.DumpToString()}");
                }

                targetDirectories.Remove(directory);
            });
        }

        private static void StaticCleanup(IClock clock, TimeSpan safeTimeToLive, DirectoryInfo[] items)
        {
            // The benchmark timer records each step and is disposed after the finally block's last
            // step.
            using var timer = new BenchmarkTimer($"Starting cleanup of {items.DumpToString()} against files exceeding {safeTimeToLive}", Log);
            try
            {
                // A zero or negative lifetime means no file is deleted.
                if (safeTimeToLive <= TimeSpan.Zero)
                {
                    timer.Step($"Cantinuing without deleting of the files because no 'file time to live' was provided ({safeTimeToLive})");
                    return;
                }
                
                timer.Step($"Deleting files older than {safeTimeToLive.TotalDays:F1} days in {items.DumpToString()}");

                foreach (var folder in items)
                {
                    timer.Step($"Processing folder {folder}");
                    try
                    {
                        // Refresh re-reads the directory's state, since the DirectoryInfo may have
                        // been created long before this tick.
                        folder.Refresh();
                        if (!folder.Exists)
                        {
                            timer.Step($"Folder {folder} does not exist anymore, skipping");
                            continue;
                        }

                        // Files in all subfolders are gathered into an array before any deletion,
                        // so deleting does not disturb the enumeration.
                        var allFiles = folder.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var qualifiedFiles = allFiles.Where(x => IsFileQualifiedForCleanup(x, clock, safeTimeToLive)).ToArray();
                        
                        long freedSpace = 0;

                        for (var i = 0; i < qualifiedFiles.Length; i++)
                        {
                            var file = qualifiedFiles[i];
                            try
                            {
                                // Length is read before Delete because the size is needed
                                // afterwards for freedSpace.
                                var fileSize = file.Length;
                                file.Delete();
                                freedSpace += fileSize;
                                timer.Step($"File {folder} :: {file.Name} with size of {fileSize} deleted");
                            }
                            catch (Exception ex)
                            {
                                // A failure on one file is logged and the loop moves on to the
                                // next file.
                                Log.Warn($"[{nameof(FolderCleanerService)}] Error occured during cleaning up of {file.Name}", ex);
                                timer.Step($"File {folder} :: {file.Name} failed to delete - {ex.Message}");
                            }
                        }

                        timer.Step($"Cleanup of folder {folder} finished, total freed space: {freedSpace}, {qualifiedFiles.Length} file system objects of {allFiles.Length} were removed");
                    }
                    catch (Exception ex)
                    {
                        // A failure on one folder, such as an enumeration error, is logged and the
                        // other folders are still processed.
                        Log.Warn($"[{nameof(FolderCleanerService)}] Error occured during cleaning up of {folder}", ex);
                        timer.Step($"Folder {folder} failed to cleanup - {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"[{nameof(FolderCleanerService)}] Error occured during cleaning up", ex);
                timer.Step("General exception occured during cleanup: " + ex.Message);
            }
            finally
            {
                timer.Step("Cleanup completed");
            }
        }

        private static bool IsFileQualifiedForCleanup(FileInfo file, IClock clock, TimeSpan maxTimeToLive)
        {
            // Missing and read-only files are never deleted, whatever their age.
            if (!file.Exists || file.IsReadOnly || maxTimeToLive <= TimeSpan.Zero)
            {
                return false;
            }
            // A file qualifies only if its age is strictly greater than the lifetime. With a 7-day
            // lifetime, a file last written 10 days ago gives 10 > 7 and is deleted, while one
            // written exactly 7 days ago is kept.
            return clock.UtcNow - file.LastWriteTimeUtc > maxTimeToLive;
        }
    }
}
