/*
 * Turns raw native handles into window and monitor handle objects, and finds the monitor showing a
 * window through Win32 MonitorFromWindow.
 */
using PInvoke;
using TordaLor;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new WindowHandle(handle);
    }


    public IMonitorHandle GetByMonitorHandle(IntPtr handle)
    {
        return new MonitorHandle(handle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr hWnd)
    {
        // With the nearest-monitor option, a window that lies on no monitor still maps to the
        // closest one.
        var monitorHandle = User32.MonitorFromWindow(hWnd, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
