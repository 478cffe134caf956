using System;

namespace TordaLor.Native;

public static class WindowHandleExtensions
{
    private static readonly int CurrentProcessId = Environment.ProcessId;

    /// <summary>
    /// True for a window of the running process.
    /// </summary>
    public static bool IsOwnWindow(this IWindowHandle windowHandle)
    {
        return windowHandle.ProcessId == CurrentProcessId;
    }
}
