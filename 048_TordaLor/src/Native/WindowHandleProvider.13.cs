/*
 * Wraps raw window and monitor handles in new wrapper objects on every call, and finds a window's
 * monitor through User32 before wrapping it.
 */
using System;
using PInvoke;
using HWND = System.IntPtr;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(HWND hWnd)
        {
            return new WindowHandle(hWnd);
        }

        public IMonitorHandle GetByMonitorHandle(HWND hWnd)
        {
            return new MonitorHandle(hWnd);
        }

        public IMonitorHandle GetMonitorByWindowHandle(HWND hWnd)
        {
            // The nearest-monitor option still yields a monitor when the window lies off every
            // screen.
            var monitorPtr = PInvoke.User32.MonitorFromWindow(hWnd, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
            return GetByMonitorHandle(monitorPtr);
        }
    }
}
