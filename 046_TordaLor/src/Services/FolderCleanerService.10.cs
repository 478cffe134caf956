/*
 * Periodically deletes old files from a list of registered directories. Changes to FileTimeToLive,
 * CleanupTimeout or the directory count each rebuild a timer; Switch drops the previous timer, so
 * any change restarts the wait. When the timer fires, CleanupDirectories runs over a snapshot of
 * the list and deletes every file that IsExpired reports as older than the time-to-live.
 * AddDirectory registers a directory and returns a handle whose disposal unregisters it.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class FolderCleanerService : DisposableReactiveObject, IFolderCleanerService
{
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
	/// <summary>
	/// Mutable source list. AddDirectory and its handle edit it, and targetDirectories mirrors it.
	/// </summary>
	private readonly SourceList<DirectoryInfo> directories;
	private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
	private TimeSpan? fileTimeToLive;
	private TimeSpan? cleanupTimeout;

	public FolderCleanerService(IClock clock)
	{
		directories = new SourceList<DirectoryInfo>();
        this
            .WhenAnyValue(
                x => x.FileTimeToLive,
                x => x.CleanupTimeout)
            .ToUnit()
            .Merge(directories
                .Connect()
                .CountChanged()
                .ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"CleanupTimeout={CleanupTimeout}, FileTimeToLive={FileTimeToLive}, watching dirs count: {directories.Count}");
                }
                // Null settings fail these lifted comparisons, so a null, zero or negative value,
                // or an empty list, leaves no timer running.
                if (CleanupTimeout > TimeSpan.Zero && FileTimeToLive > TimeSpan.Zero && directories.Count > 0)
                {
                    return Observables.BlockingTimer(CleanupTimeout.Value);
                }

                // Never emits, so Switch cancels the old timer and no cleanup runs until the next
                // change.
                return Observable.Never<long>();
            })
            .Switch()
            .Subscribe(() =>
            {
                // The array is a snapshot, so edits made during a run do not affect it. A null
                // time-to-live becomes MaxValue, which no file age can exceed.
                CleanupDirectories(clock, FileTimeToLive ?? TimeSpan.MaxValue, directories.Items.ToArray());
            })
            .AddTo(Anchors);
		directories
            .Connect()
            .Bind(out var directoriesCollection)
            .Subscribe()
            .AddTo(Anchors);
		// Bind yields a read-only view that stays in sync with directories while the subscription
		// is held in Anchors.
		targetDirectories = directoriesCollection;
	}

	public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

	public TimeSpan? FileTimeToLive
	{
		get => fileTimeToLive;
		set
		{
			// Setting the same value again raises no notification, so the cleanup timer is not
			// restarted.
			if (Nullable.Equals(FileTimeToLive, value))
			{
				return;
			}

			fileTimeToLive = value;
			this.RaisePropertyChanged(nameof(FileTimeToLive));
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
			this.RaisePropertyChanged(nameof(CleanupTimeout));
		}
	}

	private static void CleanupDirectories(IClock clock, TimeSpan timeToLive, DirectoryInfo[] directoriesToClean)
	{
		using var timer = new BenchmarkTimer($"Cleanup started, time limit: {timeToLive}", Log);
		try
		{
			if (timeToLive <= TimeSpan.Zero)
			{
				timer.Step($"Time limit {timeToLive} is invalid, won't clean up");
				return;
			}

			timer.Step($"Checking items older than {timeToLive.TotalDays} days in {directoriesToClean.DumpToString()}");
            foreach (var dir in directoriesToClean)
			{
				timer.Step("RUN " + dir);
				try
				{
					// Refresh drops cached state so Exists reflects the disk now.
					dir.Refresh();
					if (!dir.Exists)
					{
						// A missing directory is only logged and skipped. Each directory has its
						// own try, so one failure does not stop the others.
						timer.Step("NOT FOUND: " + dir);
						continue;
					}

					var allFiles = dir.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
					var expiredFiles = allFiles
						.Where(x => IsExpired(x, clock, timeToLive))
						.ToArray();

					var removedBytes = 0L;

					foreach (var file in expiredFiles)
					{
						try
						{
							// The size is read before Delete and added to removedBytes only when
							// the delete succeeds.
							var fileSize = file.Length;
							file.Delete();
							timer.Step($"RUN {dir}/{file.Name} -> size={fileSize}");
							removedBytes += fileSize;
						}
						catch (Exception ex)
						{
							Log.Warn($"Failed to remove {file.Name}", ex);
							timer.Step($"FAILED: {dir}/{file.Name}: {ex.Message}");
						}
					}

					timer.Step($"FINISHED: {dir} -> removed {removedBytes} bytes -> removed {expiredFiles.Length} items of total {allFiles.Length}");
				}
				catch (Exception ex)
				{
					Log.Warn($"Failed to cleanup target dir: {dir}", ex);
					timer.Step($"FAILED: {dir}: {ex.Message}");
				}
			}
		}
		catch (Exception ex)
		{
			Log.Warn("Failed to execute folder cleanup service", ex);
            timer.Step($"Failed to execute folder cleanup service: {ex.Message}");
		}
		finally
		{				
			timer.Step("Prune cycle complete");
		}
	}
	
	private static bool IsExpired(FileInfo file, IClock clock, TimeSpan timeToLive)
	{
		if (!file.Exists)
		{
			return false;
		}

		// Read-only files are never expired, so they are never deleted.
		if (file.IsReadOnly)
		{
			return false;
		}

		if (timeToLive <= TimeSpan.Zero)
		{
			return false;
		}

		// Example: with a 7-day limit, a file last written 10 days ago gives 10 > 7 and is
		// expired. A file written exactly 7 days ago is kept.
		return clock.UtcNow - file.LastWriteTimeUtc > timeToLive;
	}

	public IDisposable AddDirectory(DirectoryInfo directory)
	{
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"add {directory} to cleanup list:\n\t{directories.Items.DumpToString()}");
        }
		// Adding changes the count, which restarts the cleanup timer.
		directories.Add(directory);

		return Disposable.Create(() =>
		{
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"remove {directory} from cleanup list:\n\t{directories.Items.DumpToString()}");
            }
			// Removes one matching entry. This also changes the count and restarts the timer.
			directories.Remove(directory);
		});
	}
}
