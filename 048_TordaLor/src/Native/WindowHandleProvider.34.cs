/*
 * Wraps raw window and monitor handles in handle objects, and finds which monitor a window is on.
 */
using System;
using PInvoke;
using TordaLor.Native;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(IntPtr hwnd)
        {
            return new WindowHandle(hwnd);
        }
        public IMonitorHandle GetByMonitorHandle(IntPtr hwnd)
        {
            return new MonitorHandle(hwnd);
        }

        public IMonitorHandle GetMonitorByWindowHandle(IntPtr hwnd) 
        {
            // MONITOR_DEFAULTTONEAREST makes a window that lies outside every monitor resolve to
            // the closest monitor rather than to a null handle.
            var m = MonitorFromWindow(hwnd, MonitorOptions.MONITOR_DEFAULTTONEAREST);
            return GetByMonitorHandle(m);
        }
    }
}
