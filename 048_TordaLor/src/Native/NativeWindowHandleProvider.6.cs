/*
 * Turns raw native handles into window and monitor handle objects, building a new wrapper on every
 * call instead of caching.
 */
using PInvoke;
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
            // MONITOR_DEFAULTTONEAREST makes the lookup fall back to the closest monitor rather
            // than returning no monitor.
            var hMonitor = PInvoke.User32.MonitorFromWindow(windowHandle, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
            return GetByMonitorHandle(hMonitor);
        }
    }
}
