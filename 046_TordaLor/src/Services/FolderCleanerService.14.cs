/*
 * Deletes files older than a configurable age from a set of registered directories, running the
 * sweep repeatedly on a timer. The constructor builds one reactive pipeline: any change to
 * FileTimeToLive or CleanupTimeout, or to the number of registered directories, replaces the
 * running timer, and each tick sweeps a snapshot of the current directories. AddDirectory
 * registers a folder and returns a handle whose disposal unregisters it. The sweep runs in static
 * methods that get the clock, age limit and folders as arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace TordaLor.Services
{
    internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
    {
        private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
        /// <summary>
        /// Mutable source for the registered folders; the same DirectoryInfo instances are reused
        /// on every sweep.
        /// </summary>
        private readonly SourceList<DirectoryInfo> targetDirectories = new SourceList<DirectoryInfo>();
        /// <summary>
        /// Read-only mirror of targetDirectories, filled by the Bind in the constructor.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesData;
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public FolderCleanerService([NotNull] IClock clock)
        {
            // Each emission builds a new timer stream, and Switch drops the previous one, so
            // changing the interval or folder set restarts the schedule.
            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(targetDirectories.Connect().CountChanged().ToUnit())
                .Select(_ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[FolderCleanerService] FileTimeToLife changed: {CleanupTimeout}, {FileTimeToLive}, TargetDirectories count: {targetDirectories.Count}");
                    }
                    // With no positive interval or no folders, an endless empty stream takes over
                    // and no sweep is scheduled until another change arrives.
                    if (cleanupTimeout == null || cleanupTimeout <= TimeSpan.Zero || targetDirectories.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }

                    return Observables.BlockingTimer(cleanupTimeout.Value, "FolderCleanupService");
                })
                .Switch()
                .Subscribe(() => CleanupOldFilesFromFolders(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
                .AddTo(Anchors);

            // Keeps targetDirectoriesData in step with the source list until Anchors is disposed.
            targetDirectories.Connect()
                .Bind(out targetDirectoriesData)
                .Subscribe()
                .AddTo(Anchors);
        }

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesData;

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            set
            {
                // Setting the same value returns early so the cleanup timer is not restarted.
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
        /// Each folder and each file has its own try/catch, so one failing delete or unreadable
        /// folder does not stop the rest of the sweep.
        /// </summary>
        private static void CleanupOldFilesFromFolders(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] targetDirectories)
        {
            using var sw = new BenchmarkTimer($"Cleanup old files from folders, timeToLive: {fileTimeToLive}", Log, "");
            try
            {
                if (fileTimeToLive <= TimeSpan.Zero)
                {
                    sw.Step($"Skipping folder cleanup, file time to live is [{fileTimeToLive}]");
                    return;
                }

                sw.Step($"Checking TTL for {fileTimeToLive.TotalDays:F0} days, folders: {targetDirectories.DumpToString()}");

                for (var i = 0; i < targetDirectories.Length; i++)
                {
                    var dir = targetDirectories[i];
                    sw.Step($"Processing {dir}");
                    try
                    {
                        // Refresh reloads the cached existence state, which may be stale because
                        // these DirectoryInfo objects outlive single runs.
                        dir.Refresh();
                        if (!dir.Exists)
                        {
                            sw.Step($"Skipping {dir}, folder doesn't exist");
                            continue;
                        }

                        // Takes files in all subfolders; the folders themselves are never deleted.
                        var allFiles = dir.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var allOldFiles = allFiles.Where(x => ShouldRemoveFile(x, clock, fileTimeToLive)).ToArray();
                        var filesToRemove = allOldFiles;
                        var totalRemovedSize = 0L;
                        for (var k = 0; k < filesToRemove.Length; k++)
                        {
                            var fileInfo = filesToRemove[k];
                            try
                            {
                                // The size is read before Delete, while the file still exists.
                                var size = fileInfo.Length;
                                fileInfo.Delete();
                                sw.Step($"Removing file from {dir}, path: {fileInfo.Name} ({size}b)");
                                totalRemovedSize += size;
                            }
                            catch (Exception e)
                            {
                                Log.Warn($"Failed to remove file {fileInfo.Name}", e);
                                sw.Step($"Failed to remove file {dir} -> {fileInfo.Name}, error: {e.Message}");
                            }
                        }

                        sw.Step($"Directory {dir}: successfully removed {totalRemovedSize}b, removed {allOldFiles.Length}/{allFiles.Length} files");
                    }
                    catch (Exception e)
                    {
                        Log.Warn($"Failed to cleanup dir {dir}", e);
                        sw.Step($"Failed to cleanup dir {dir}: {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Failed to cleanup folders", e);
                sw.Step($"Failed to cleanup folders: {e.Message}");
            }
            finally
            {
                sw.Step("Folder cleanup completed");
            }
        }
        
        private static bool ShouldRemoveFile(FileInfo fileInfo, IClock clock, TimeSpan fileTimeToLive)
        {
            // Read-only files are skipped, and a zero or negative limit removes nothing.
            if (!fileInfo.Exists || fileInfo.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
            {
                return false;
            }

            // For example, a 7-day limit and a file last written 10 days ago gives 10 > 7, so it
            // is removed; one written exactly 7 days ago stays.
            return clock.UtcNow - fileInfo.LastWriteTimeUtc > fileTimeToLive;
        }

        /// <summary>
        /// Adding changes the folder count, which restarts the cleanup timer.
        /// </summary>
        public IDisposable AddDirectory(DirectoryInfo targetDirectory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Adding new directory '{targetDirectory}' to cleanup service, result collection:\n\t{targetDirectories.Items.DumpToString()}");
            }
            targetDirectories.Add(targetDirectory);
            // Disposing the handle removes one matching entry; a folder added twice stays
            // registered until both handles are disposed.
            return Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Removing directory '{targetDirectory}' from cleanup service, result collection:\n\t{targetDirectories.Items.DumpToString()}");
                }
                targetDirectories.Remove(targetDirectory);
            });
        }   
    }
}
