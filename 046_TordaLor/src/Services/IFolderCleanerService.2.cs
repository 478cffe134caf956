/*
 * Contract for the folder-cleaning service: tracked directories, the file age limit, the cleanup
 * interval, and registration that returns a disposable handle.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    public interface IFolderCleanerService : IDisposableReactiveObject
    {
        ReadOnlyObservableCollection<DirectoryInfo> TargetDirectories { get; }

        TimeSpan? FileTimeToLive { get; set; }
        
        TimeSpan? CleanupTimeout { get; set; }
        
        IDisposable AddDirectory(DirectoryInfo directory);
    }
}
