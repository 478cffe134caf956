/*
 * Wraps raw window and monitor handles in new handle objects on each call, and finds a window's
 * monitor through Win32.
 */
using System;
using PInvoke;
namespace TordaLor.Native
{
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
            // Falling back to the nearest monitor avoids a null handle for off-screen windows.
            var monitor = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
            return GetByMonitorHandle(monitor);
        }
    }
}
