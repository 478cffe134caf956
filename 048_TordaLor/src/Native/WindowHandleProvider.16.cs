/*
 * Wraps raw window and monitor pointers in handle objects and finds the monitor that shows a given
 * window.
 */
using System;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handlePtr)
    {
        return new WindowHandle(handlePtr);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr handlePtr)
    {
        return new MonitorHandle(handlePtr);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr handlePtr)
    {
        // MONITOR_DEFAULTTONEAREST yields the closest monitor when the window intersects none,
        // rather than a null handle.
        var monitor = User32.MonitorFromWindow(handlePtr, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);

        return GetByMonitorHandle(monitor);
    }
}
