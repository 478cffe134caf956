/*
 * Deletes files older than a configured age from a registered set of directories, driven by a
 * timer. Directories live in a source list that is also exposed as a read-only bound collection.
 * Callers add a directory and get back a handle whose disposal removes it again. Any change to the
 * file age, the cleanup interval or the directory count rebuilds the timer. Each tick snapshots
 * the directory list and walks every file beneath each directory, deleting stale ones and logging
 * failures per file and per directory.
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
    internal sealed class FolderCleaner : DisposableReactiveObject, IFolderCleanerService
    {
        private static readonly IFluentLog Log = typeof(FolderCleaner).PrepareLogger(ResourceStrings.GetString(30353));

        private readonly SourceList<DirectoryInfo> directories;
        private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
        private readonly IClock clock;
        private TimeSpan? fileTimeToLive;
        private TimeSpan? cleanupTimeout;

        public FolderCleaner(IClock clock)
        {
            directories = new SourceList<DirectoryInfo>();
            this.clock = clock;

            // Keeps TargetDirectories in step with the source list; this subscription is disposed
            // together with Anchors.
            directories
                .Connect()
                .Bind(out var boundDirectories, 25)
                .Subscribe()
                .AddTo(Anchors);

            // WhenAnyValue emits the current values on subscription, so a timer is chosen once at
            // construction and again after every change. Switch drops the previous timer, so a new
            // interval takes effect at once instead of after the old period has elapsed.
            this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
                .ToUnit()
                .Merge(directories.Connect().CountChanged().ToUnit())
                .Select(CreateCleanupTimer)
                .Switch()
                .Subscribe(_ => RunCleanup())
                .AddTo(Anchors);

            targetDirectories = boundDirectories;
        }

        public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

        public TimeSpan? FileTimeToLive
        {
            get => fileTimeToLive;
            set
            {
                // Assigning the same value raises no notification, so the timer is not rebuilt
                // needlessly.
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
        /// The source list accepts duplicates, so adding the same instance twice stores it twice
        /// and raises a count change each time. The returned handle removes that same instance when
        /// disposed.
        /// </summary>
        public IDisposable AddDirectory(DirectoryInfo directory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(18846)}{directory}{ResourceStrings.GetString(18882)}{directories.Items.DumpToString()}");
            }

            directories.Add(directory);
            return Disposable.Create(() => RemoveDirectory(directory));
        }

        private void RemoveDirectory(DirectoryInfo directory)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(23200)}{directory}{ResourceStrings.GetString(23249)}{directories.Items.DumpToString()}");
            }

            directories.Remove(directory);
        }

        private IObservable<long> CreateCleanupTimer(Unit unit)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(23303)}{CleanupTimeout}{ResourceStrings.GetString(23410)}{FileTimeToLive}{ResourceStrings.GetString(23449)}{directories.Count}{ResourceStrings.GetString(23462)}");
            }

            // Lifted comparisons on nullable values are false for null, so a missing interval or
            // age disables cleanup, as does an empty list. For example, an interval of ten
            // minutes, an age of seven days and one directory produce a timer; any zero or null
            // value yields Never, which keeps the chain idle until the next change.
            if (CleanupTimeout > TimeSpan.Zero && FileTimeToLive > TimeSpan.Zero && directories.Count > 0)
            {
                return Observables.BlockingTimer(CleanupTimeout.Value, ResourceStrings.GetString(17114), null);
            }

            return Observable.Never<long>();
        }

        private void RunCleanup()
        {
            // The list is copied to an array so that adds or removes during a run do not disturb
            // enumeration. A null age becomes MaxValue, which no file age can exceed.
            CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray());
        }

        private static void CleanupDirectories(IClock clock, TimeSpan timeToLive, DirectoryInfo[] directoriesToClean)
        {
            using var benchmark = new BenchmarkTimer($"{ResourceStrings.GetString(23286)}{timeToLive}", Log, ResourceStrings.GetString(23328));
            try
            {
                if (timeToLive <= TimeSpan.Zero)
                {
                    benchmark.Step($"{ResourceStrings.GetString(23369)}{timeToLive}");
                    return;
                }

                benchmark.Step($"{ResourceStrings.GetString(23380)}{timeToLive.TotalDays.ToString(ResourceStrings.GetString(23428))}{ResourceStrings.GetString(23454)}{directoriesToClean.DumpToString()}");

                foreach (var directory in directoriesToClean)
                {
                    benchmark.Step($"{ResourceStrings.GetString(23498)}{directory}{ResourceStrings.GetString(23529)}");
                    try
                    {
                        // Refresh reloads cached state so Exists reflects the disk now, not when
                        // the DirectoryInfo was created.
                        directory.Refresh();
                        if (!directory.Exists)
                        {
                            benchmark.Step($"{ResourceStrings.GetString(22539)}{directory}{ResourceStrings.GetString(22532)}");
                            continue;
                        }

                        // The search is recursive and is materialised so the total file count can
                        // be reported next to the deleted count.
                        var allFiles = directory.EnumerateFiles(ResourceStrings.GetString(22591), SearchOption.AllDirectories).ToArray();
                        var filesToDelete = allFiles.Where(x => ShouldDelete(x, clock, timeToLive)).ToArray();
                        var bytesDeleted = 0L;
                        foreach (var file in filesToDelete)
                        {
                            try
                            {
                                // The size is read before deletion, and bytesDeleted grows only
                                // after Delete succeeds.
                                var fileSize = file.Length;
                                file.Delete();
                                benchmark.Step($"{ResourceStrings.GetString(23498)}{directory}{ResourceStrings.GetString(22577)}{file.Name}{ResourceStrings.GetString(22593)}{fileSize}{ResourceStrings.GetString(17947)}");
                                bytesDeleted += fileSize;
                            }
                            catch (Exception e)
                            {
                                Log.Warn(ResourceStrings.GetString(17948) + file.Name, e);
                                benchmark.Step($"{ResourceStrings.GetString(23498)}{directory}{ResourceStrings.GetString(17982)}{file.Name}{ResourceStrings.GetString(18043)}{e.Message}");
                            }
                        }

                        benchmark.Step($"{ResourceStrings.GetString(23498)}{directory}{ResourceStrings.GetString(17653)}{bytesDeleted}{ResourceStrings.GetString(17667)}{filesToDelete.Length}{ResourceStrings.GetString(17671)}{allFiles.Length}{ResourceStrings.GetString(17691)}");
                    }
                    catch (Exception e)
                    {
                        Log.Warn($"{ResourceStrings.GetString(17713)}{directory}", e);
                        benchmark.Step($"{ResourceStrings.GetString(23498)}{directory}{ResourceStrings.GetString(19163)}{e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn(ResourceStrings.GetString(19223), e);
                benchmark.Step(ResourceStrings.GetString(19251) + e.Message);
            }
            finally
            {
                // Runs on every path, including the early return for a non-positive age.
                benchmark.Step(ResourceStrings.GetString(19289));
            }
        }

        /// <summary>
        /// Missing and read-only files are always kept. With a seven-day age, a file last written
        /// eight days ago is deleted, while one written exactly seven days ago is not, because the
        /// comparison is strict.
        /// </summary>
        private static bool ShouldDelete(FileInfo file, IClock clock, TimeSpan timeToLive)
        {
            if (!file.Exists || file.IsReadOnly || timeToLive <= TimeSpan.Zero)
            {
                return false;
            }

            return clock.UtcNow - file.LastWriteTimeUtc > timeToLive;
        }
    }
}
