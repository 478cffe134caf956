/*
 * Wraps raw window and monitor handles in new handle objects on every call, and finds a window's
 * monitor through MonitorFromWindow.
 */
using System;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hWnd)
    {
        return new WindowHandle(hWnd);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr hMonitor)
    {
        return new MonitorHandle(hMonitor);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr hWnd)
    {
        // With MONITOR_DEFAULTTONEAREST, a window on no monitor still yields the nearest monitor,
        // not a null handle.
        var monitorHandle = User32.MonitorFromWindow(hWnd, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);

        return GetByMonitorHandle(monitorHandle);
    }
}
