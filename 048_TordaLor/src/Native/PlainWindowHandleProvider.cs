/*
 * Wraps raw window and monitor handles in new wrapper objects on each call, and finds a window's
 * monitor through User32.
 */
using System;
using PInvoke;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class PlainWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hwnd)
    {
        return new WindowHandle(hwnd);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr hwnd)
    {
        return new MonitorHandle(hwnd);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr hwnd)
    {
        // The nearest-monitor option makes a window that lies off every screen still yield a
        // monitor handle instead of null.
        var hMonitor = User32.MonitorFromWindow(hwnd, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(hMonitor);
    }
}
