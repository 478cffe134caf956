// Stand-in for Syroot.Windows.IO.KnownFolders (not served): a Windows known folder resolved
// through SHGetKnownFolderPath; off Windows the Downloads folder under the user profile.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Syroot.Windows.IO;

public static class KnownFolders
{
    public static KnownFolder Downloads { get; } = new(new Guid("374DE290-123F-4565-9164-39C4925E467B"), "Downloads");
}

public sealed class KnownFolder
{
    private readonly Guid id;
    private readonly string profileSubfolder;

    internal KnownFolder(Guid id, string profileSubfolder)
    {
        this.id = id;
        this.profileSubfolder = profileSubfolder;
    }

    /// <summary>
    /// The folder's path with environment variables expanded.
    /// </summary>
    public string ExpandedPath
    {
        get
        {
            if (OperatingSystem.IsWindows() && SHGetKnownFolderPath(id, 0, IntPtr.Zero, out var pathPtr) == 0)
            {
                try
                {
                    return Marshal.PtrToStringUni(pathPtr);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(pathPtr);
                }
            }

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), profileSubfolder);
        }
    }

    [DllImport("shell32.dll")]
    private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);
}
