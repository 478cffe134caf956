/*
 * Wraps raw native handles in window or monitor handle objects, building a new wrapper on each
 * call.
 */
using System;
using System.Runtime.CompilerServices;

namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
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
        // With MONITOR_DEFAULTTONEAREST, a window that lies on no monitor maps to the nearest one.
        var hMonitor = PInvoke.User32.MonitorFromWindow(hwnd, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(hMonitor);
    }
}
