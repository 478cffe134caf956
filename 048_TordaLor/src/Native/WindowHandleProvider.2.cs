/*
 * Wraps raw window and monitor handles in objects and finds a window's monitor through the Win32
 * MonitorFromWindow call.
 */
using System;
using System.Windows.Interop;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new WindowHandleEx(handle);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr handle)
    {
        return new MonitorHandle(handle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr handle)
    {
        // With MONITOR_DEFAULTTONEAREST, a window that lies on no monitor still gets the nearest
        // one.
        var monitorHandle = PInvoke.User32.MonitorFromWindow(handle,PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
