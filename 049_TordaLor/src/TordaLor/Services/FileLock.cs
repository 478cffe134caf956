using System;
using System.IO;

namespace TordaLor.Services;

/// <summary>
/// A marker file that exists while the lock is held: Acquire creates it, Dispose deletes it. A file
/// left behind by an earlier process (ExistedBefore) means that process never released it.
/// </summary>
internal sealed class FileLock : IDisposable
{
    private readonly FileInfo file;
    private bool isAcquired;

    public FileLock(FileInfo file)
    {
        this.file = file;
        ExistedBefore = file.Exists;
    }

    public bool ExistedBefore { get; }

    public FileInfo LockFile => file;

    public void Acquire()
    {
        file.Directory?.Create();
        File.WriteAllText(file.FullName, Environment.ProcessId.ToString());
        isAcquired = true;
    }

    /// <summary>
    /// Deletes the file if this lock created it.
    /// </summary>
    public void Dispose()
    {
        if (!isAcquired)
        {
            return;
        }

        isAcquired = false;
        file.Refresh();
        if (file.Exists)
        {
            file.Delete();
        }
    }
}
