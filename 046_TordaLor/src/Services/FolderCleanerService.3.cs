/*
 * Deletes files older than a configurable age from a set of registered directories, repeating on a
 * configurable interval. Callers register directories with AddDirectory and set FileTimeToLive and
 * CleanupTimeout. The constructor's pipeline watches both settings and the directory count, and
 * rebuilds the timer whenever any of them changes. Each tick passes the current TTL and a snapshot
 * of the directories to Cleanup, which walks every directory and its subdirectories. Cleanup
 * deletes the files that ShouldFileBeRemoved selects by last write time.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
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
        /// Mutable source of the registered directories; TargetDirectoriesData is its read-only
        /// bound view exposed through TargetDirectories.
        /// </summary>
        private readonly SourceList<DirectoryInfo> targetDirectories;
        private readonly ReadOnlyObservableCollection<DirectoryInfo> TargetDirectoriesData;
        
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public FolderCleanerService(IClock clock)
        {
            targetDirectories = new SourceList<DirectoryInfo>();
            // The binding subscription is added to Anchors, so the exposed collection stops
            // following the source list once the service is disposed.
            targetDirectories.Connect()
                .Bind(out TargetDirectoriesData)
                .Subscribe()
                .AddTo(Anchors);
          
            // Setting either property or changing the directory count emits a unit, and each unit
            // selects a new inner observable. Switch then unsubscribes the previous one, so a
            // settings change restarts the interval rather than adding a second timer.
            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(targetDirectories.Connect().CountChanged().ToUnit())
                .Select(
                    x =>
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Change detected: cleanupTimeout {cleanupTimeout}, fileTimeToLive {FileTimeToLive}, targets: {targetDirectories.Count} directories");
                        // Scheduling is disabled, not failed, while either setting is null, zero
                        // or negative, or no directory is registered. Never emits nothing, so
                        // Cleanup is not called until a later change selects a timer.
                        if (cleanupTimeout == null || cleanupTimeout <= TimeSpan.Zero || FileTimeToLive == null || FileTimeToLive <= TimeSpan.Zero || targetDirectories.Count <= 0)
                        {
                            return Observable.Never<long>();
                        }

                        return Observables.BlockingTimer(cleanupTimeout.Value, "Folder Cleaning scheduler");
                    })
                .Switch()
                .Subscribe(() => Cleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, targetDirectories.Items.ToArray()))
                .AddTo(Anchors);
        }

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => TargetDirectoriesData;

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            set => this.RaiseAndSetIfChanged(ref fileTimeToLive, value);
        }

        public TimeSpan? CleanupTimeout
        {
            get => cleanupTimeout;
            set => this.RaiseAndSetIfChanged(ref cleanupTimeout, value);
        }

        public IDisposable AddDirectory(DirectoryInfo directoryInfo)
        {
            if (Log.IsDebugEnabled) Log.Debug($"Adding directory {directoryInfo} to cleaner service, total: {targetDirectories.Items.DumpToString()}");
            targetDirectories.Add(directoryInfo);
            // Disposing the returned handle unregisters the directory. The resulting count change
            // reschedules the timer, or stops it when the last directory is removed.
            return Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"Removing directory {directoryInfo} from cleaner service, total: {targetDirectories.Items.DumpToString()}");
                targetDirectories.Remove(directoryInfo);
            });
        }

        private static void Cleanup(IClock clock, TimeSpan ttl, DirectoryInfo[] directories)
        {
            using var benchmark = new BenchmarkTimer($"Cleanup with TTL: {ttl}", Log);
            try
            {
                if (ttl <= TimeSpan.Zero)
                {
                    benchmark.Step($"Invalid TTL, no cleanup will be done: {ttl}");
                    return;
                }

                benchmark.Step($"Removing files older than {ttl.TotalDays} days from the following directories: {directories.DumpToString()}");

                foreach (var directoryInfo in directories)
                {
                    benchmark.Step($"[{directoryInfo}] Cleanup started");
                    try
                    {
                        // Refresh clears FileSystemInfo's cached state, so Exists reflects the
                        // disk now rather than when the DirectoryInfo was first queried.
                        directoryInfo.Refresh();
                        if (!directoryInfo.Exists)
                        {
                            benchmark.Step($"Failure - directory {directoryInfo} not found");
                            continue;
                        }

                        // Enumeration is completed into an array before any deletion, so removing
                        // files cannot disturb the enumeration. Only files are deleted; emptied
                        // subdirectories remain.
                        var allFiles = directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                        var targetFiles = allFiles.Where(x => ShouldFileBeRemoved(x, clock, ttl)).ToArray();

                        var cleanedSize = 0L;
                        for (var fileIndex = 0; fileIndex < targetFiles.Length; fileIndex++)
                        {
                            var targetFile = targetFiles[fileIndex];
                            try
                            {
                                // The size is read before Delete so the total counts the bytes of
                                // the file actually removed.
                                var fileSize = targetFile.Length;

                                targetFile.Delete();

                                cleanedSize += fileSize;
                                benchmark.Step($"[{directoryInfo}] Success: {targetFile.Name} - {fileSize} bytes");
                            }
                            catch (Exception e)
                            {
                                Log.Warn($"Couldn't delete file {targetFile.Name}", e);
                                benchmark.Step($"[{directoryInfo}] Failure: {targetFile.Name} - {e.Message}");
                            }
                        }

                        // targetFiles.Length counts every selected file, including any whose
                        // deletion failed above, so it can exceed the number actually deleted.
                        benchmark.Step($"[{directoryInfo}] Success - {cleanedSize} bytes - {targetFiles.Length}/{allFiles.Length} files removed");
                    }
                    catch (Exception e)
                    {
                        Log.Warn($"Couldn't read directory: {directoryInfo}", e);
                        benchmark.Step($"[{directoryInfo}] Failure: {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Couldn't do cleanup", e);
                benchmark.Step($"Interrupted due to exception: {e.Message}");
            }
            finally
            {
                benchmark.Step("Cleanup done");
            }
        }

        /// <summary>
        /// A file is removed only if its age is strictly greater than the TTL. With a 7-day TTL, a
        /// file last written 8 days ago goes, and one written exactly 7 days ago stays. Read-only
        /// and vanished files are always kept.
        /// </summary>
        private static bool ShouldFileBeRemoved(FileInfo targetFile, IClock clock, TimeSpan ttl)
        {
            if (!targetFile.Exists || targetFile.IsReadOnly || ttl <= TimeSpan.Zero)
            {
                return false;
            }

            var currentTime = clock.UtcNow;
            var fileAge = currentTime - targetFile.LastWriteTimeUtc;

            return fileAge > ttl;
        }
    }
}
