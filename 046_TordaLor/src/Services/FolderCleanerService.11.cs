using System.Collections.ObjectModel;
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
    private readonly SourceList<DirectoryInfo> targetDirectoriesSource = new();
    private readonly ReadOnlyObservableCollection<DirectoryInfo> targetDirectories;
    private static readonly IFluentLog Log = typeof(FolderCleanerService).PrepareLogger();
    private TimeSpan? fileTimeToLive;
    private TimeSpan? cleanupTimeout;

    public FolderCleanerService(IClock systemClock)
    {
        targetDirectoriesSource
            .Connect()
            .Bind(out targetDirectories)
            .Subscribe()
            .AddTo(Anchors);

        this.WhenAnyValue(x => x.FileTimeToLive, x => x.CleanupTimeout)
            .ToUnit()
            .Merge(
                targetDirectoriesSource
                    .Connect()
                    .CountChanged()
                    .ToUnit())
            .Select(_ =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Timer params updated (CleanupTimeout: {CleanupTimeout}, TTL: {FileTimeToLive}, Items: {targetDirectoriesSource.Count})");
                }

                if (CleanupTimeout is null or <= TimeSpan.Zero || FileTimeToLive is null or <= TimeSpan.Zero || targetDirectoriesSource.Count <= 0)
                {
                    return Observable.Never<long>();
                }
                return Observables.BlockingTimer(CleanupTimeout.Value);
            })
            .Switch()
            .Subscribe(_ =>
            {
                var fileTimeToLive = FileTimeToLive ?? TimeSpan.MaxValue;
                ClearFiles(systemClock, fileTimeToLive, targetDirectoriesSource.Items.ToArray());
            })
            .AddTo(Anchors);
    }

    private static void ClearFiles(IClock systemClock, TimeSpan ttl, DirectoryInfo[] directories)
    {
        using var timer = new BenchmarkTimer($"Clearing folder cleaner (TTL: {ttl})", Log);
        try
        {
            if (ttl <= TimeSpan.Zero)
            {
                timer.Step($"-DISABLED (TTL: {ttl})-");
                return;
            }

            timer.Step($"-TTL: {ttl.TotalDays:0.#} days ({directories.DumpToString()})-");
            foreach (var directory in directories)
            {
                timer.Step($"-Clearing {directory}-");
                try
                {
                    directory.Refresh();
                    if (!directory.Exists)
                    {
                        timer.Step($"-SKIPPED {directory}, because it does not exist-");
                        continue;
                    }

                    var allFiles = directory.EnumerateFiles("*", SearchOption.AllDirectories).ToArray();
                    var foundFiles = allFiles.Where(x => ValidateFileTtl(x, systemClock, ttl)).ToArray();
                    var freedBytes = 0L;
                    for (var i = 0; i < foundFiles.Length; i++)
                    {
                        var file = foundFiles[i];
                        try
                        {
                            var fileSize = file.Length;
                            file.Delete();
                            timer.Step($"-SUCCESS {directory}, Deleting: {file.Name}; Freed: {fileSize}b-");
                            freedBytes += fileSize;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn($"Failed to delete file {file.Name}", ex);
                            timer.Step($"-FAILED {directory}, Deleting: {file.Name}, Exception: {ex.Message}-");
                        }
                    }
                    timer.Step($"-SUCCESS {directory}, Freed: {freedBytes}b, Cleaned files: {foundFiles.Length}, Total checked files: {allFiles.Length}-");
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to clear folder {directory}", ex);
                    timer.Step($"-FAILED {directory}, Exception: {ex.Message}-");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Error while clearing cache files", ex);
            timer.Step("Clearing failed: " + ex.Message);
        }
        finally
        {
            timer.Step("Total: ");
        }
    }

    private static bool ValidateFileTtl(FileInfo file, IClock systemClock, TimeSpan ttl)
    {
        if (!file.Exists || file.IsReadOnly || ttl <= TimeSpan.Zero)
        {
            return false;
        }

        return systemClock.UtcNow - file.LastWriteTimeUtc > ttl;
    }

    public ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories => targetDirectories;

    public TimeSpan? FileTimeToLive
    {
        get => fileTimeToLive;
        set
        {
            if (FileTimeToLive == value)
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
            if (CleanupTimeout == value)
            {
                return;
            }
            cleanupTimeout = value;
            RaisePropertyChanged();
        }
    }

    public IDisposable AddDirectory(DirectoryInfo directoryInfo)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Adding directory: {directoryInfo}, current items: {targetDirectoriesSource.Items.DumpToString()}");
        }
        targetDirectoriesSource.Add(directoryInfo);
        return Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Removing directory: {directoryInfo}, current items: {targetDirectoriesSource.Items.DumpToString()}");
            }
            targetDirectoriesSource.Remove(directoryInfo);
        });
    }
}
