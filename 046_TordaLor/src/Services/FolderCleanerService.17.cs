/*
 * Deletes files that have gone longer than a set time without being written, across a changing set
 * of directories, on a repeating timer. The constructor combines changes to the two time settings
 * and to the directory count into one stream; each change picks either a timer or a silent
 * sequence, and Switch keeps only the newest one. Each timer tick copies the current directory
 * list and passes it to the static Cleanup, which checks every file with IsFileForCleanup.
 * Directories come in through AddDirectory, and the handle it returns takes the directory out
 * again.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();

    /// <summary>
    /// Editable list of directories; AddDirectory and its handles are the only code here that
    /// changes it.
    /// </summary>
    private readonly SourceList<DirectoryInfo> sourceTargetDirectories;
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock clock)
    {
        sourceTargetDirectories = new SourceList<DirectoryInfo>();

        // The Bind subscription keeps the read-only view in step with the source list, and adding
        // it to Anchors ends it when the service is disposed.
        sourceTargetDirectories.Connect().Bind(out var targetDirectories).Subscribe().AddTo(Anchors);
        this.targetDirectories = targetDirectories;

        // Any change to either setting or to the directory count rebuilds the schedule, and Switch
        // drops the previous timer so only one runs at a time.
        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(sourceTargetDirectories.Connect().CountChanged().ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Cleanup timeout: {CleanupTimeout}, file time to live: {FileTimeToLive}, number of target directories: {sourceTargetDirectories.Count}");
                }

                // Cleanup needs both settings to be positive and at least one directory; a null or
                // zero value pauses it rather than failing.
                if (!CleanupTimeout.HasValue || CleanupTimeout <= TimeSpan.Zero || !FileTimeToLive.HasValue || FileTimeToLive <= TimeSpan.Zero || sourceTargetDirectories.Count <= 0)
                {
                    // Never emits nothing, so after Switch no cleanup runs until a later change
                    // picks a timer.
                    return Observable.Never<long>();
                }

                // Each value from this timer, with the period CleanupTimeout, triggers one cleanup
                // pass.
                return Observables.BlockingTimer(CleanupTimeout.Value, nameof(FolderCleanerService));
            })
            .Switch()
            .Subscribe(() => Cleanup(clock, FileTimeToLive ?? TimeSpan.MaxValue, sourceTargetDirectories.Items.ToArray()))
            .AddTo(Anchors);
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    /// <summary>
    /// Setting this raises a change notification, which reschedules the timer in the constructor
    /// pipeline.
    /// </summary>
    public TimeSpan? FileTimeToLive {
        [UsedImplicitly] get => fileTimeToLive;
        set => RaiseAndSetIfChanged(ref fileTimeToLive, value);
    }

    public TimeSpan? CleanupTimeout {
        [UsedImplicitly] get => cleanupTimeout;
        set => RaiseAndSetIfChanged(ref cleanupTimeout, value);
    }

    /// <summary>
    /// Adds the directory now and returns a handle whose disposal removes that same directory,
    /// which changes the count and may stop the timer.
    /// </summary>
    public IDisposable AddDirectory(DirectoryInfo directory)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory: {directory}, current: {sourceTargetDirectories.Items.DumpToString()}");
        }

        sourceTargetDirectories.Add(directory);

        return Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Removing directory: {directory}, current: {sourceTargetDirectories.Items.DumpToString()}");
                }

                sourceTargetDirectories.Remove(directory);
            });
    }

    /// <summary>
    /// Snapshot of the directories, so changes to the list while a pass runs don't affect this
    /// pass.
    /// </summary>
    private static void Cleanup(IClock clock, TimeSpan fileTimeToLive, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Starting cleanup, file time to live: {fileTimeToLive}", Log);
        // Guard for direct calls; the timer path only runs with a positive time to live.
        if (fileTimeToLive <= TimeSpan.Zero)
        {
            timer.Step($"File time to live: {fileTimeToLive}");
            return;
        }

        timer.Step($"Targets: {fileTimeToLive.TotalDays:F0} day(s) {directories.DumpToString()}");

        try
        {
            // ReSharper disable once prefer_asynchronous_code
            foreach (var bucketDirectory in directories)
            {
                timer.Step($@"[{bucketDirectory}] scanning");

                // Failing to enumerate one directory is logged and the loop moves on to the next
                // directory.
                try
                {
                    // Refresh reloads the cached file system state so Exists reflects the
                    // directory now, not when it was added.
                    bucketDirectory.Refresh();
                    if (!bucketDirectory.Exists)
                    {
                        timer.Step($"[{bucketDirectory}] directory does not exist");
                        continue;
                    }

                    // Takes files from every subdirectory as well, not just the top level.
                    var screenshots = bucketDirectory.EnumerateFiles("*.*", SearchOption.AllDirectories).ToArray();
                    var screenshotsForCleanup = screenshots.Where(x => IsFileForCleanup(x, clock, fileTimeToLive)).ToArray();

                    var cleanedUpFileSize = 0L;
                    for (var i = 0; i < screenshotsForCleanup.Length; i++)
                    {
                        var screenshot = screenshotsForCleanup[i];

                        // A file that can't be deleted is logged and skipped, so the rest of the
                        // batch still runs.
                        try
                        {
                            // Length is read before Delete, and it is added to the total only
                            // after the delete succeeds.
                            var fileSize = screenshot.Length;
                            screenshot.Delete();
                            timer.Step($"[{bucketDirectory}] file deleted successfully: {screenshot.Name}, size: {fileSize}");
                            cleanedUpFileSize += fileSize;
                        }
                        catch (Exception e)
                        {
                            Log.Warn($"Failed to remove file {screenshot.Name}", e);
                            timer.Step($"[{bucketDirectory}] failed to delete file: {screenshot.Name}, message: {e.Message}");
                        }
                    }

                    timer.Step($"[{bucketDirectory}] deleted {cleanedUpFileSize} size, matching files: {screenshotsForCleanup.Length}, total files: {screenshots.Length}");
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to cleanup folder: {bucketDirectory}", e);
                    timer.Step($"[{bucketDirectory}] failed to cleanup directory, message: {e.Message}");
                }
            }
        }
        catch (Exception e)
        {
            Log.Warn("Unexpected error during cleanup", e);
            timer.Step("Failed to cleanup, error: " + e.Message);
        }
        finally
        {
            timer.Step("Complete cleanup");
        }
    }

    /// <summary>
    /// Missing and read-only files are never picked.
    /// </summary>
    private static bool IsFileForCleanup(FileInfo file, IClock clock, TimeSpan fileTimeToLive)
    {
        if (!file.Exists || file.IsReadOnly || fileTimeToLive <= TimeSpan.Zero)
        {
            return false;
        }

        // Strictly greater than: with a 7-day time to live, a file last written 8 days ago is
        // picked, but one written exactly 7 days ago is not.
        return (clock.UtcNow - file.LastWriteTimeUtc) > fileTimeToLive;
    }
}
