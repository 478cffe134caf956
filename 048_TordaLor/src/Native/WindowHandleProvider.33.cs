/*
 * Wraps raw Win32 handles in window and monitor objects, first asking User32 which monitor holds a
 * window when only the window is known.
 */
using System;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr windowHandle)
    {
        return new MonitorHandle(windowHandle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr windowHandle)
    {
        // MONITOR_DEFAULTTONEAREST yields the closest monitor even when the window lies on none.
        var hwnd = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(hwnd);
    }
}
