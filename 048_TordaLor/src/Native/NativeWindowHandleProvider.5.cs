/*
 * Wraps raw window and monitor handles in handle objects, and finds a window's monitor through the
 * Win32 MonitorFromWindow call.
 */
using System;
using PInvoke;

namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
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
        // The nearest-monitor option returns a monitor even for a window that lies off every
        // display.
        var value = User32.MonitorFromWindow(handle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(value);
    }
}
