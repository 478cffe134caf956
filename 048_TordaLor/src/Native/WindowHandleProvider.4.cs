/*
 * Wraps raw window and monitor handles in fresh objects on each call and finds which monitor holds
 * a window.
 */
using System;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint windowHandle)
    {
        return new WindowHandle(windowHandle);
    }

    public IMonitorHandle GetByMonitorHandle(nint monitorHandle)
    {
        return new MonitorHandle(monitorHandle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(nint windowHandle)
    {
        // A window that is off every screen still yields the nearest monitor rather than none.
        var monitorHandle = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
