/*
 * Wraps raw window and monitor handles in handle objects, and finds the monitor a window is on
 * through the Win32 MonitorFromWindow call.
 */
using System;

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
        // MONITOR_DEFAULTTONEAREST returns the closest monitor when the window intersects none, so
        // the result is never a null handle.
        var monitorHandle = PInvoke.User32.MonitorFromWindow(windowHandle, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
