/*
 * Periodically deletes old files from a set of tracked directories. Callers register directories
 * through disposable handles and set two optional time spans: how often to clean and how old a
 * file must be to be deleted. Any change to either time span, or to the number of directories,
 * restarts the timer. Each tick runs a synchronous pass over a snapshot of the directories.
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
    internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
    {
        private static readonly IFluentLog Log = typeof(FolderCleaner).PrepareLogger();

        /// <summary>
        /// Mutable list of tracked directories; it drives both the exposed read-only view and the
        /// timer restarts.
        /// </summary>
        private readonly SourceList<DirectoryInfo> directoriesSource = new();
        private readonly ReadOnlyObservableCollection<DirectoryInfo> directoriesObservable;
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public FolderCleaner(IClock clock)
        {
            // Keeps the read-only TargetDirectories view in sync with the source list for the
            // lifetime of Anchors.
            directoriesSource
                .Connect()
                .Bind(out directoriesObservable)
                .Subscribe()
                .AddTo(Anchors);

            // Either setting change or a change in directory count emits a signal; Switch disposes
            // the previous timer, so only the newest configuration is ever ticking.
            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(directoriesSource.Connect().CountChanged().ToUnit())
                .Select(
                    _ =>
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Job config changed: cleanup timeout: {CleanupTimeout}, file time to live: {FileTimeToLive}, directories count: {directoriesSource.Count}");
                        }

                        // With no timeout, a timeout of zero or less, or no directories, a
                        // never-firing sequence replaces the old timer, which stops cleanup
                        // entirely.
                        if (!CleanupTimeout.HasValue || CleanupTimeout <= TimeSpan.Zero || directoriesSource.Count <= 0)
                        {
                            return Observable.Never<long>();
                        }

                        return Observables.BlockingTimer(CleanupTimeout.Value, "Cleanup cache");
                    })
                .Switch()
                .Subscribe(() => Execute(clock, FileTimeToLive ?? TimeSpan.MaxValue, directoriesSource.Items.ToArray()))
                .AddTo(Anchors);
        }

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => directoriesObservable;

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            set
            {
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
        /// Tracking lasts until the returned handle is disposed, which removes the directory again
        /// and may stop the timer if the count drops to zero.
        /// </summary>
        public IDisposable AddDirectory(DirectoryInfo directory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Tracking folder {directory}, all folders: {directoriesSource.Items.DumpToString()}");
            }
            directoriesSource.Add(directory);
            return Disposable.Create(
                () =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Untracking folder {directory}, all folders: {directoriesSource.Items.DumpToString()}");
                    }
                    directoriesSource.Remove(directory);
                });
        }

        /// <summary>
        /// One cleanup pass with separate error scopes: a failing file is logged and skipped, a
        /// failing directory is abandoned for the rest of its files, and any other error ends the
        /// pass; "Done" is always recorded.
        /// </summary>
        private static void Execute(IClock clock, TimeSpan ttl, DirectoryInfo[] targetDirectories)
        {
            using var benchmark = new BenchmarkTimer($"[{nameof(FolderCleaner)}] Execute cleanup with ttl {ttl}", Log);
            try
            {
                // A time to live of zero or less only records a step and returns; no files are
                // touched.
                if (ttl <= TimeSpan.Zero)
                {
                    benchmark.Step($"Cleaning all temporary files - target timeout {ttl}");
                    return;
                }

                benchmark.Step($"Cleaning all files with timeout {ttl.TotalDays:F00} days for target directories {targetDirectories.DumpToString()}");
                foreach (var directory in targetDirectories)
                {
                    benchmark.Step($"Scanning directory {directory}");

                    try
                    {
                        // Refresh discards cached state so Exists reflects the disk at the time of
                        // this pass.
                        directory.Refresh();
                        if (!directory.Exists)
                        {
                            benchmark.Step($"Directory {directory} does not exist");
                            continue;
                        }

                        // Files are collected recursively and materialized so the summary can
                        // report removed versus total counts.
                        var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var filesForRemoval = allFiles.Where(x => IsFileForRemoval(x, clock, ttl)).ToArray();

                        var removedFileSize = 0L;
                        for (var i = 0; i < filesForRemoval.Length; i++)
                        {
                            var file = filesForRemoval[i];
                            try
                            {
                                // Size is read before deletion so it can be added to the removed
                                // total.
                                var fileSize = file.Length; 
                                file.Delete();
                                benchmark.Step($"File {file.Name} in directory {directory} successfully removed ({fileSize}b)");
                                removedFileSize += fileSize;
                            }
                            catch (Exception ex)
                            {
                                Log.Warn($"Failed to delete file {file.Name}", ex);
                                benchmark.Step($"File {file.Name} in directory {directory} was not removed: {ex.Message}");
                            }
                        }

                        benchmark.Step($"Directory {directory} cleaned, files removed: total {removedFileSize}b, {filesForRemoval.Length}/{allFiles.Length} files");
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"Failed to cleanup directory {directory}", ex);
                        benchmark.Step($"Directory {directory} - error during cleanup: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Unexpected failure", ex);
                benchmark.Step("Failure" + ex.Message);
            }
            finally
            {
                benchmark.Step("Done");
            }
        }

        /// <summary>
        /// Example: with a 7-day time to live, a file last written 10 days ago gives an age of 10
        /// days, which is more than 7, so it is removed; a file written 7 days ago exactly is kept.
        /// </summary>
        private static bool IsFileForRemoval(FileInfo file, IClock clock, TimeSpan timeToLive)
        {
            // Missing and read-only files are never selected.
            if (!file.Exists || file.IsReadOnly || timeToLive <= TimeSpan.Zero)
            {
                return false;
            }
            
            return clock.UtcNow - file.LastWriteTimeUtc > timeToLive;
        }
    }
}
