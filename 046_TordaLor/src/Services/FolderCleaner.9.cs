/*
 * Periodically deletes files, in the tracked directories and their subdirectories, whose last
 * write is older than a configured age. AddDirectory adds a directory to the tracked list, and
 * disposing the handle it returns removes it again. Any change to FileTimeToLive, CleanupTimeout
 * or the number of directories builds a new timer, and Switch drops the old one. On each tick,
 * CleanupFiles gets a snapshot of the list, keeps only the files FileShouldBeRemoved accepts, and
 * deletes them one at a time. Every step is logged through a benchmark timer.
 */
using System;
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

        /// <summary>
        /// Add does not check for duplicates, so the same directory can be tracked more than once.
        /// </summary>
        private readonly DynamicData.SourceList<DirectoryInfo> targetDirectories = new DynamicData.SourceList<DirectoryInfo>();
        private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectoriesReadonly;
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public FolderCleaner(IClock clock)
        {
            // Keeps TargetDirectories in sync with the source list; Anchors holds the
            // subscription.
            targetDirectories
                .Connect()
                .Bind(out targetDirectoriesReadonly)
                .Subscribe()
                .AddTo(Anchors);

            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(targetDirectories.Connect().CountChanged().ToUnit())
                .Select(x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[FolderCleaner] Cleanup configuration was changed - FileTimeout: {CleanupTimeout}, FileTTL: {FileTimeToLive}, TargetDirectories: {targetDirectories.Count}");
                    }

                    // Comparisons with a null TimeSpan? are false, so a null, zero or negative
                    // setting, or an empty list, yields Never. Cleanup then stays idle until the
                    // configuration changes.
                    if (!(CleanupTimeout > TimeSpan.Zero) || !(FileTimeToLive > TimeSpan.Zero) || targetDirectories.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }

                    // The cast cannot fail because the check above has ruled out null.
                    return Scaffolding.Observables.BlockingTimer((TimeSpan) CleanupTimeout, "[FolderCleaner] CleanupTimeout Timer");
                })
                .Switch()
                .Subscribe(x => CleanupFiles(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
                .AddTo(Anchors);
        }

        private static void CleanupFiles(IClock clock, TimeSpan fileTimeOut, DirectoryInfo[] targetDirectories)
        {
            using var benchmark = new BenchmarkTimer(string.Format("[FolderCleaner] Clean up directories older than {0}", fileTimeOut), Log);
            try
            {
                // The method is static and takes any value, so it repeats the positive-age check.
                if (fileTimeOut <= TimeSpan.Zero)
                {
                    benchmark.Step($"FileTimeout == {fileTimeOut}, cleanup is skipped");
                    return;
                }

                benchmark.Step($"Cleaning up {fileTimeOut.TotalDays:F6} days old directories: {targetDirectories.DumpToString()}");
                for (var i = 0; i < targetDirectories.Length; i++)
                {
                    var targetDirectory = targetDirectories[i];
                    benchmark.Step($"Directory: {targetDirectory}");
                    try
                    {
                        // Refresh updates Exists to the directory's current state rather than a
                        // cached one.
                        targetDirectory.Refresh();
                        if (!targetDirectory.Exists)
                        {
                            benchmark.Step($"Directory: {targetDirectory} is not available - skipping");
                            continue;
                        }

                        // The full list is kept so the summary can report removed files out of all
                        // files. Only files are deleted; directories, including empty ones, stay.
                        var allFiles = targetDirectory.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                        var filesToRemove = allFiles.Where(x => FileShouldBeRemoved(x, clock, fileTimeOut)).ToArray();
                        var bytesCleaned = 0L;
                        for (var fileIndex = 0; fileIndex < filesToRemove.Length; fileIndex++)
                        {
                            var file = filesToRemove[fileIndex];
                            try
                            {
                                var sizeInMb = file.Length;
                                benchmark.Step($"Directory: {targetDirectory}, file: {file.Name}, size: {sizeInMb} MB");
                                file.Delete();
                                // The running total grows only after Delete succeeds, so failed
                                // files are not counted.
                                bytesCleaned += sizeInMb;                                
                            }
                            catch (Exception ex)
                            {
                                // A single file failing, for example because it is locked, is
                                // logged and the loop moves on to the next file.
                                Log.Warn($"Failed to remove file {file.Name}", ex);
                                benchmark.Step($"Directory: {targetDirectory}, file: {file.Name}, failed to cleanup: {ex.Message}");
                            }
                        }
                        
                        benchmark.Step($"Directory: {targetDirectory} - Finished cleanup {bytesCleaned} bytes, cleaned {filesToRemove.Length} files out of {allFiles.Length}");
                    }
                    catch (Exception ex)
                    {
                        // Any error for this directory, such as during enumeration, skips only
                        // this directory; the others are still processed.
                        Log.Warn($"Failed to cleanup directory {targetDirectory}", ex);
                        benchmark.Step($"Directory: {targetDirectory}, failed to cleanup: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Files cleanup failed", ex);
                benchmark.Step("Cleanup process failed: " + ex.Message);
            }
            finally
            {
                benchmark.Step("Finished cleanup process");
            }
        }

        private static bool FileShouldBeRemoved(FileInfo file, IClock clock, TimeSpan fileTimeOut)
        {
            // Read-only files are never removed, whatever their age.
            if (!file.Exists || file.IsReadOnly || fileTimeOut <= TimeSpan.Zero)
            {
                return false;
            }

            // Example: the clock reads 12:00 UTC, the last write was at 09:00 and the TTL is 2
            // hours. The age of 3 hours exceeds 2 hours, so the file is removed. An age exactly
            // equal to the TTL keeps the file.
            return clock.UtcNow - file.LastWriteTimeUtc > fileTimeOut;
        }

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectoriesReadonly;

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

        /// <summary>
        /// Both adding and removing change the list count, which rebuilds the cleanup timer.
        /// </summary>
        public IDisposable AddDirectory(DirectoryInfo directory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[FolderCleaner] Adding directory: {directory}, currently tracked: {targetDirectories.Items.DumpToString()}");
            }

            targetDirectories.Add(directory);
            return Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[FolderCleaner] Removing directory: {directory}, currently tracked: {targetDirectories.Items.DumpToString()}");
                }

                targetDirectories.Remove(directory);
            });
        }
    }
}
