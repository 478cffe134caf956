/*
 * Builds window and monitor handle objects from raw pointers, and finds the monitor showing a
 * given window through MonitorFromWindow.
 */
using TordaLor.Native;
using PInvoke;
using System;
using System.Windows.Interop;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider 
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
        // With the nearest-monitor option, a window lying off every screen still maps to a monitor
        // handle rather than none.
        var hwnd = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(hwnd);
    }
}
