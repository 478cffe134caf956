/*
 * Wraps raw window and monitor handles in handle objects, and finds the monitor that holds a given
 * window.
 */
using System;
using TordaLor.Native;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr windowHandle)
    {
        return new MonitorHandle(windowHandle);
    }
        public IMonitorHandle GetMonitorByWindowHandle(IntPtr windowHandle)
        {
            // MONITOR_DEFAULTTONEAREST returns the nearest monitor for a window that lies off
            // every display, rather than a null handle.
            var monitorHandle = PInvoke.User32.MonitorFromWindow(windowHandle,
                PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            return GetByMonitorHandle(monitorHandle);
        }
}
