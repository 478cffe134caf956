/*
 * Turns raw window and monitor handles into handle objects, building a new wrapper on every call
 * rather than reusing earlier ones.
 */
using System;
using System.Collections.Concurrent;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new WindowHandle(handle);
    }
        
    public IMonitorHandle GetByMonitorHandle(IntPtr handle)
    {
        return new MonitorHandle(handle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr handle)
    {
        // With the nearest-monitor option, a window lying off every screen still gets a monitor
        // handle instead of null.
        var monitorHandle = User32.MonitorFromWindow(handle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
