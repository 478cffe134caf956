// Stand-in for PInvoke.Kernel32 (not served): the kernel32.dll functions the parts call, declared over
// the real kernel32.dll.
using System;
using System.Runtime.InteropServices;

namespace PInvoke;

public static partial class Kernel32
{
    [DllImport("kernel32.dll")]
    public static extern int GetCurrentThreadId();

    public static Win32ErrorCode GetLastError()
    {
        return (Win32ErrorCode)Marshal.GetLastWin32Error();
    }
}

/// <summary>
/// Win32 error codes as returned by GetLastError.
/// </summary>
public enum Win32ErrorCode
{
    ERROR_SUCCESS = 0,
}
