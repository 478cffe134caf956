/*
 * Wraps raw window and monitor handles in new handle objects on each call.
 */
using System;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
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
        // MONITOR_DEFAULTTONEAREST picks the nearest monitor when the window lies on none.
        var monitorHandle = User32.MonitorFromWindow(hwnd, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
