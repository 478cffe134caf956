/*
 * Deletes files older than a time-to-live from a set of registered directories, on a timer.
 * Registered directories live in a source list that also feeds the read-only TargetDirectories
 * collection. Any change to FileTimeToLive, CleanupTimeout or the number of directories rebuilds
 * the timer, and Switch drops the previous one. Each tick runs a cleanup over a snapshot of the
 * directories. Every file and every directory is handled in its own try block, so one failure is
 * logged and the pass moves on.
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

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private readonly SourceList<DirectoryInfo> storage = new();

    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        // Binding keeps TargetDirectories in step with storage. Adding the subscription to Anchors
        // ties its lifetime to this service.
        this.storage.Connect()
            .Bind(out var targetDirectories)
            .Subscribe()
            .AddTo(Anchors);
        TargetDirectories = targetDirectories;

        // Both sources are mapped to Unit so that either kind of change re-evaluates the schedule.
        // For example, adding a second directory restarts the timer from the start.
        Observable
            .Merge(
                new[]
                {
                    this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout).ToUnit(),
                    this.storage.Connect().CountChanged().ToUnit(),
                }
            )
            .Select(
                x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($@"[FolderCleanerService] Trigger cleanup event - timeout: {CleanupTimeout}, ttl: {FileTimeToLive}, targetDirectories: {this.storage.Count}");
                    }

                    // A missing or non-positive duration, or an empty list, maps to Never. Through
                    // Switch this cancels any running timer, so setting CleanupTimeout to zero
                    // stops all cleanup until valid values return.
                    if (CleanupTimeout == null || CleanupTimeout <= TimeSpan.Zero || FileTimeToLive == null || FileTimeToLive <= TimeSpan.Zero || this.storage.Count <= 0)
                    {
                        return Observable.Never<long>();
                    }

                    // On each tick, FileTimeToLive is read at that moment rather than when the
                    // timer was built. The storage items are copied to an array, so later
                    // registrations do not affect a pass that is already running.
                    return Observables.BlockingTimer(CleanupTimeout.Value, nameof(FolderCleanerService) + @".Timer");
                }
            )
            .Switch()
            .Subscribe(_ => CleanupInternal(clock, FileTimeToLive ?? TimeSpan.MaxValue, storage.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories { get; }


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
    /// The returned handle undoes the registration. Disposing it removes the directory, which
    /// changes the count and reschedules the timer or stops it when the list empties.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo targetDirectory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[FolderCleanerService] Adding folder directory to cleanup: {targetDirectory}, targets: {storage.Items.DumpToString()}");
        }

        this.storage.Add(targetDirectory);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[FolderCleanerService] Removing folder directory from cleanup: {targetDirectory}, targets: {storage.Items.DumpToString()}");
            }

            storage.Remove(targetDirectory);
        });
    }

    /// <summary>
    /// The ttl check repeats the guard in IsOutdated. It ends the pass early, before any directory
    /// is enumerated.
    /// </summary>
    private static void CleanupInternal(IClock clock, TimeSpan ttl, DirectoryInfo[] targetDirectories)
    {
        using var benchmark = new BenchmarkTimer($@"[FolderCleanerService] Cleanup files (ttl: {ttl})", Log);
        try
        {
            if (ttl <= TimeSpan.Zero)
            {
                benchmark.Step($@"Aborting cleanup: {ttl}");
                return;
            }

            benchmark.Step($@"Cleanup targets ({ttl.TotalDays:F1} days or more stale) ==> {targetDirectories.DumpToString()}");
            for (var i = 0; i < targetDirectories.Length; i++)
            {
                var targetDirectory = targetDirectories[i];
                benchmark.Step($@"Checking directory {targetDirectory}");
                try
                {
                    // Refresh discards cached file system state, so Exists reflects the disk now
                    // rather than when the DirectoryInfo was created or last read.
                    targetDirectory.Refresh();
                    if (!targetDirectory.Exists)
                    {
                        benchmark.Step($@"Directory {targetDirectory} does not exist");
                        continue;
                    }

                    // The recursive enumeration is materialised so the summary can report the
                    // total file count. If enumeration throws, the outer catch skips only this
                    // directory.
                    var allFiles = targetDirectory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();


                    var files = allFiles.Where(x => IsOutdated(x, clock, ttl)).ToArray();

                    var removedBytes = 0L;
                    for (var j = 0; j < files.Length; j++)
                    {
                        var file = files[j];
                        try
                        {
                            // The size is read before Delete because the file is gone afterwards.
                            // removedBytes counts only successful deletions, while the summary's
                            // removed count is files.Length, which includes failed attempts.
                            var fileLength = file.Length;
                            file.Delete();
                            benchmark.Step($@"{targetDirectory} | Removed {file.Name}, size: {fileLength}");
                            removedBytes += fileLength;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($@"Unable to remove outdated file: {file.Name}", ex);
                            benchmark.Step($@"{targetDirectory} | Unable to remove {file.Name}, reason: {ex.Message}");
                        }
                    }

                    benchmark.Step($@"Finished cleanup of {targetDirectory}, freed space: {removedBytes} bytes, removed {files.Length} files of {allFiles.Length} total");
                }
                catch (Exception ex)
                {
                    Log.Warn($@"Failed to process {targetDirectory}", ex);
                    benchmark.Step($@"Failed to process {targetDirectory}, reason: {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to cleanup outdated image files", ex);
            benchmark.Step($@"Failed to cleanup, reason: {ex.Message}");
        }
        finally
        {
            benchmark.Step("FINISH");
        }
    }

    private static bool IsOutdated(FileInfo file, IClock clock, TimeSpan ttl)
    {
        // With a ttl of 7 days, a file last written 8 days ago is outdated and one written exactly
        // 7 days ago is not. Read-only files are never selected.
        return file.Exists && !file.IsReadOnly && ttl > TimeSpan.Zero && clock.UtcNow - file.LastWriteTimeUtc > ttl;
    }
}
