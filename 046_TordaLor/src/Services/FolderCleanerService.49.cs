/*
 * Deletes old files from a set of registered directories on a repeating timer. The constructor
 * builds a reactive pipeline that restarts the timer whenever `FileTimeToLive`, `CleanupTimeout`
 * or the number of registered directories changes. The pipeline runs no timer at all when either
 * span is not positive or no directories are registered. Each tick passes a snapshot of the
 * directories to `Cleanup`, which walks every tree recursively and deletes files whose last write
 * is older than the time to live according to the injected clock. `AddDirectory` returns a
 * disposable that unregisters the directory again.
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

namespace TordaLor.Services
{
    internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
    {
        private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
        
        private readonly SourceList<DirectoryInfo> targetDirectories = new();
        private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesValue;
        
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public FolderCleanerService(IClock schedulerProvider)
        {
            // Binds the source list into the read-only collection behind `TargetDirectories`; the
            // subscription is kept in `Anchors` so it ends with the service.
            targetDirectories
                .Connect()
                .Bind(out targetDirectoriesValue)
                .Subscribe()
                .AddTo(Anchors);

            // Settings changes and count changes are reduced to a plain signal. Adding or removing
            // entries emits here because each changes the count.
            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(targetDirectories.Connect().CountChanged().ToUnit())
                .Select(_ =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"CleanupTimout: {CleanupTimeout}, FileTimeToLive: {FileTimeToLive}, directories: {targetDirectories.Count}");
                    }
                    // A null span makes the lifted comparison false, so null, zero and negative
                    // settings all fall into `Never`. For example, `CleanupTimeout` null gives
                    // `!(false)`, which is true, so no timer runs.
                    if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectories.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }

                    // Only reached when both spans are positive, so `.Value` cannot throw.
                    // `Switch` below drops the previous timer on every new signal, so only the
                    // latest settings drive cleanup.
                    return Observables.BlockingTimer(CleanupTimeout.Value, "FolderCleanerService");
                })
                .Switch()
                .Subscribe(() => Cleanup(schedulerProvider, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
                .AddTo(Anchors);
        }

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesValue;

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            set
            {
                // Skipping unchanged values avoids a property notification, which would otherwise
                // restart the timer pipeline.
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
        /// `SourceList` keeps duplicates, so adding the same directory twice registers it twice,
        /// and each returned disposable removes one entry.
        /// </summary>
        public IDisposable AddDirectory(DirectoryInfo directory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Adding directory: '{directory}', current collection: {targetDirectories.Items.DumpToString()}");
            }
            
            targetDirectories.Add(directory);
            return Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Removing directory: '{directory}', current collection: {targetDirectories.Items.DumpToString()}");
                }
                targetDirectories.Remove(directory);
            });
        }

        private static void Cleanup(IClock schedulerProvider, TimeSpan filesTtl, DirectoryInfo[] targetDirectories)
        {         
            // The timer is disposed only after the `finally` step, so "Completed cleanup" is
            // recorded on every path, including early return and failure.
            using var timer = new BenchmarkTimer($"[FolderCleanerService] Cleanup (age: {filesTtl})", Log);
            try
            {
                // The pipeline only calls this with a positive span, but the guard still stops any
                // non-positive age from deleting files.
                if (filesTtl <= TimeSpan.Zero)
                {
                    timer.Step($"Cleanup stopped - can't cleanup with files age limit {filesTtl}");
                    return;
                }

                timer.Step($"Started directory cleanup (age: {filesTtl.TotalDays:F0} days; directories: {targetDirectories.DumpToString()})");
                
                for (var directoryIndex = 0; directoryIndex < targetDirectories.Length; directoryIndex++)
                {
                    var directory = targetDirectories[directoryIndex];
                    timer.Step($"Processing directory: [{directory}]");   
                    try
                    {                        
                        // `Refresh` reloads cached state so `Exists` reflects the disk now, not
                        // when the `DirectoryInfo` was created.
                        directory.Refresh();
                        if (!directory.Exists)
                        {
                            timer.Step($"Directory [{directory}] does not exist, skipping cleanup");
                            continue;
                        }
                        
                        // Materialized up front so the total can be reported and files are not
                        // enumerated while being deleted.
                        var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var filesArray = allFiles.Where(x => CanBeDeleted(x, schedulerProvider, filesTtl)).ToArray();
                        var filesArrayTotalSize = 0L;
                        for (var index = 0; index < filesArray.Length; index++)
                        {
                            var fileToProcess = filesArray[index];
                            try
                            {
                                // Size is read before `Delete`, since the file is gone afterwards.
                                var fileSize = fileToProcess.Length;
                                filesArrayTotalSize += fileSize;
                                
                                timer.Step($"[{directory}] Deleting file: [{fileToProcess.Name}], size: {fileSize}");
                                fileToProcess.Delete();
                            }
                            catch (Exception ex)
                            {
                                // A failure on one file is logged and the loop moves on to the
                                // next file.
                                Log.Warn($"Failed to process {fileToProcess.Name}", ex);
                                timer.Step($"[{directory}] Failed to process {fileToProcess.Name} with ex: {ex.Message}");
                            }
                        }
                        timer.Step($"Directory processing complete [{directory}], deleted size: {filesArrayTotalSize}, removed {filesArray.Length} out of {allFiles.Length}");
                    }
                    catch (Exception ex)
                    {
                        // A directory-level failure, such as enumeration throwing, skips only this
                        // directory; the remaining ones are still processed.
                        Log.Warn($"Failed to cleanup output directory: {directory}", ex);
                        timer.Step($"Failed to cleanup output directory {directory} with ex: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("[FolderCleanerService] Cleanup failed", ex);
                timer.Step($"Cleanup failed with ex: {ex.Message}");
            }
            finally
            {
                timer.Step("Completed cleanup");
            }
        }

        private static bool CanBeDeleted(FileInfo fileInfo, IClock clock, TimeSpan maxLifeTime)
        {
            // Missing and read-only files are never selected, and a non-positive lifetime selects
            // nothing.
            if (!fileInfo.Exists ||
                fileInfo.IsReadOnly ||
                maxLifeTime <= TimeSpan.Zero)
            {
                return false;
            }
            var fileDateTime = fileInfo.LastWriteTimeUtc;
            // Example: now is 10:00 UTC, last write was 08:00, TTL is 1 hour; an age of 2 hours
            // exceeds 1 hour, so the file is deletable. An age exactly equal to the TTL is kept.
            return clock.UtcNow - fileDateTime > maxLifeTime;
        }
    }
}
