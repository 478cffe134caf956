/*
 * Wraps raw Win32 handles in new WindowHandle or MonitorHandle objects on each call, with no
 * caching.
 */
using System;

namespace TordaLor.Native;

internal sealed class DirectWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hWnd)
    {
        return new WindowHandle(hWnd);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr monitorHandle)
    {
        return new MonitorHandle(monitorHandle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr windowHandle)
    {
        // With the nearest-monitor fallback, a window that lies off every display still yields a
        // monitor handle.
        return GetByMonitorHandle(PInvoke.User32.MonitorFromWindow(windowHandle, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST));
    }
}
