/*
 * Deletes files whose last write is older than a time-to-live from a set of directories, on a
 * timer. Callers register directories with AddDirectory and unregister them by disposing the
 * returned handle. Any change to FileTimeToLive, CleanupTimeout or the directory count rebuilds
 * the timer, and each timer emission runs CleanupDirectory on a snapshot of the current
 * directories. The scan is recursive and skips read-only files. Failures are logged per file and
 * per directory without stopping the rest of the run.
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
        private static readonly IFluentLog Logger = typeof(FolderCleanerService).PrepareLogger();

        /// <summary>
        /// directoriesSource is the mutable list, and directories is the read-only bound view
        /// exposed as TargetDirectories.
        /// </summary>
        private readonly SourceList<DirectoryInfo> directoriesSource = new();
        private readonly ReadOnlyObservableCollection<DirectoryInfo> directories;

        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public FolderCleanerService(IClock clock)
        {
            // The subscription is added to Anchors so the binding stops when the service is
            // disposed.
            directoriesSource.Connect()
                .Bind(out var directoriesStorage)
                .Subscribe()
                .AddTo(Anchors);
            directories = directoriesStorage;
            
            // Switch disposes the previous inner observable on every trigger, so each change
            // restarts the countdown from zero instead of stacking timers.
            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(directoriesSource.Connect().CountChanged().ToUnit())
                .Select(_ =>
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.Debug($"Re-scheduling cleanup. CleanupTimeout: {CleanupTimeout}, FileTimeToLive: {FileTimeToLive}, DirectoriesCount: {directoriesSource.Count}");
                    }
                    
                    // With a null or zero CleanupTimeout, a null or non-positive FileTimeToLive,
                    // or no directories, Never replaces the timer. Nothing runs until one of these
                    // values changes again.
                    if (CleanupTimeout is not {TotalSeconds: > 0} || !FileTimeToLive.HasValue || FileTimeToLive.Value <= TimeSpan.Zero || directoriesSource.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }
                    return Observables.BlockingTimer(CleanupTimeout.Value);
                })
                .Switch()
                .Subscribe(_ =>
                {
                    // The directory list is copied to an array so that adds or removals during the
                    // scan do not change it. The MaxValue fallback only applies if the TTL became
                    // null after the timer was scheduled, and it matches no file.
                    CleanupDirectory(clock, FileTimeToLive ?? TimeSpan.MaxValue, directoriesSource.Items.ToArray());
                })
                .AddTo(Anchors);
        }

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => directories;

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            set
            {
                // Skipping equal values avoids a PropertyChanged that would otherwise restart the
                // cleanup countdown.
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
        /// Both adding and disposing the handle change the count, which reschedules the timer.
        /// </summary>
        public IDisposable AddDirectory(DirectoryInfo directoryInfo)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug($"Adding directory {directoryInfo}, current: {directoriesSource.Items.DumpToString()}");
            }
            directoriesSource.Add(directoryInfo);
            return Disposable.Create(() =>
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.Debug($"Removing directory {directoryInfo}, current: {directoriesSource.Items.DumpToString()}");
                }
                directoriesSource.Remove(directoryInfo);
            });
        }

        /// <summary>
        /// Runs synchronously on whatever thread the timer emits on. The BenchmarkTimer collects
        /// each Step message and is disposed when the method ends.
        /// </summary>
        private static void CleanupDirectory(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directoriesToCleanup)
        {
            using var benchmarkStep = new BenchmarkTimer($"Running cleanup, TTL: {fileTimeToLive}", Logger);
            try
            {
                // CleanupDirectory repeats the positive-TTL check from the scheduler because
                // callers can pass any value.
                if (fileTimeToLive <= TimeSpan.Zero)
                {
                    benchmarkStep.Step($"FileTimeToLive is not a positive value: {fileTimeToLive}");
                    return;
                }
                benchmarkStep.Step($"Scanning {fileTimeToLive.TotalDays} days old files in {directoriesToCleanup.DumpToString()}");
                for (var index = 0; index < directoriesToCleanup.Length; index++)
                {
                    var directoryInfo = directoriesToCleanup[index];
                    benchmarkStep.Step($"Scanning directory {directoryInfo}");
                    try
                    {
                        // DirectoryInfo caches its state, so Refresh makes Exists reflect the disk
                        // at scan time.
                        directoryInfo.Refresh();
                        if (!directoryInfo.Exists)
                        {
                            benchmarkStep.Step($"Directory {directoryInfo} doesn't exist");
                            continue;
                        }
                        // Files of every type are considered, including those in all subfolders;
                        // the listing is taken before any deletion.
                        var filesInDirectory = directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var filesToCleanup = filesInDirectory.Where(x => IsFileOutdated(x, clock, fileTimeToLive)).ToArray();
                        var filesSizeTotal = 0L;
                        for (var fileIndex = 0; fileIndex < filesToCleanup.Length; fileIndex++)
                        {
                            var fileToCleanup = filesToCleanup[fileIndex];
                            try
                            {
                                // The size is read before Delete so the freed bytes can still be
                                // reported.
                                var fileSize = fileToCleanup.Length;
                                fileToCleanup.Delete();
                                benchmarkStep.Step($"Scanning directory {directoryInfo}, deleting file {fileToCleanup.Name}, size: {fileSize} bytes");
                                // Only files that were deleted successfully add to the total.
                                filesSizeTotal += fileSize;
                            }
                            catch (Exception ex)
                            {
                                Logger.Warn($"Failed to clean file: {fileToCleanup.Name}", ex);
                                benchmarkStep.Step($"Scanning directory {directoryInfo}, failed to delete file {fileToCleanup.Name}, err: {ex.Message}");
                            }
                        }
                        benchmarkStep.Step($"Scanning directory {directoryInfo} total {filesSizeTotal} size in {filesToCleanup.Length} deleted files (out of {filesInDirectory.Length} total files)");
                    }
                    catch (Exception ex)
                    {
                        // An error while listing one directory, such as denied access, skips that
                        // directory only; the loop continues with the next.
                        Logger.Warn($"Failed to process directory: {directoryInfo}", ex);
                        benchmarkStep.Step($"Scanning directory {directoryInfo} failed, err: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Failed to cleanup directories with stale content", ex);
                benchmarkStep.Step("Failed to cleanup directories with stale content. Error: " + ex.Message);
            }
            finally
            {
                // Runs after success, an early return or a caught failure alike.
                benchmarkStep.Step("Completing scanning directories");
            }
        }

        private static bool IsFileOutdated(FileInfo file, IClock clock, TimeSpan fileTimeToLive)
        {
            if (!file.Exists || file.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
            {
                return false;
            }
            // For example, with a TTL of 7 days, a file last written 8 days before clock.UtcNow is
            // outdated. One written exactly 7 days before is not, because the comparison is
            // strict.
            return clock.UtcNow - file.LastWriteTimeUtc > fileTimeToLive;
        }
    }
}
