/*
 * Wraps raw window and monitor handles in handle objects, and finds a window's monitor through
 * User32.
 */
using System;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint windowHandle)
    {
        return new NativeCalls(windowHandle);
    }

    public IMonitorHandle GetByMonitorHandle(nint monitorHandle)
    {
        return new MonitorHandle((IntPtr)monitorHandle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(nint windowHandle)
    {
        // The nearest-monitor option returns the closest monitor instead of a null handle when the
        // window is on no screen.
        var value = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(value);
    }
}
