/*
 * Contract for scheduled removal of old files from registered directories, with a configurable
 * file age and cleanup interval.
 */
using System.Collections.ObjectModel;

namespace TordaLor.Services;

public interface IFolderCleanerService
{
    ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories { get; }
        
    TimeSpan? FileTimeToLive { get; set; }
        
    TimeSpan? CleanupTimeout { get; set; }

    IDisposable AddDirectory(DirectoryInfo directoryInfo);
}
