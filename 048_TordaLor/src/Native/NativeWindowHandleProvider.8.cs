/*
 * Wraps raw window and monitor handles in handle objects and finds the monitor showing a given
 * window.
 */
using System;
using PInvoke;

namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint handle)
    {
        return new WindowHandle(handle);
    }

    public IMonitorHandle GetByMonitorHandle(nint handle)
    {
        return new MonitorHandle(handle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(nint handle)
    {
        // The nearest-monitor fallback returns a monitor even for a window that lies off every
        // display.
        var monitorHandle = User32.MonitorFromWindow(handle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
