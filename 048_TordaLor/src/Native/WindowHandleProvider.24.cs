/*
 * Wraps raw window and monitor pointers in handle objects, and finds which monitor a given window
 * is on.
 */
using System;
 using PInvoke;
 using User32 = PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(IntPtr value)
        {
            return new WindowHandle(value);
        }

        public IMonitorHandle GetByMonitorHandle(IntPtr value)
        {
            return new MonitorHandle(value);
        }

        public IMonitorHandle GetMonitorByWindowHandle(IntPtr value)
        {
            // MONITOR_DEFAULTTONEAREST makes Win32 return the closest monitor when the window
            // intersects none, rather than a null handle.
            var monitorPtr = User32.MonitorFromWindow(value, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
            return GetByMonitorHandle(monitorPtr);
        }
    }
}
