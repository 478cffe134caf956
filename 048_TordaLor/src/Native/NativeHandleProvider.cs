/*
 * Wraps raw window and monitor handles in handle objects, and resolves a window's monitor through
 * User32 before wrapping it.
 */
using System;
using PInvoke;

namespace TordaLor.Native
{
    internal sealed class NativeHandleProvider : IWindowHandleProvider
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
            // The nearest-monitor option means a window that lies off every screen still yields a
            // monitor handle.
            var monitorHandle = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
            return GetByMonitorHandle(monitorHandle);
        }
    }
}
