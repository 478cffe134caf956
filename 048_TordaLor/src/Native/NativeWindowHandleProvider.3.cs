/*
 * Wraps raw window and monitor pointers in handle objects, and finds a window's monitor through
 * the Win32 MonitorFromWindow call before wrapping it.
 */
using System;

namespace TordaLor.Native
{
    internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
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
            // The nearest-monitor option makes this return a monitor even for a window that lies
            // off every display.
            var monitorHandle = PInvoke.User32.MonitorFromWindow(windowHandle, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
            return GetByMonitorHandle(monitorHandle);
        }
    }
}
