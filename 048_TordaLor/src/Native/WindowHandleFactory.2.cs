/*
 * Wraps raw native handles in new window or monitor handle objects on every call, without caching.
 */
using System;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleFactory : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr monitorHandle)
    {
        return new MonitorHandle(monitorHandle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr windowHandle)
    {
        // The nearest-monitor option means a window lying off every screen still yields a monitor
        // handle rather than zero.
        return GetByMonitorHandle(PInvoke.User32.MonitorFromWindow(windowHandle, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST));
    }
}
