/*
 * Wraps raw window and monitor handles in new objects on each call, and finds a window's monitor
 * through Win32 MonitorFromWindow.
 */
using PInvoke;
using TordaLor.Prism;
using WindowHandle = TordaLor.Native.WindowHandle;

namespace TordaLor.Native;

internal sealed class WrappingWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint hwnd)
    {
        return new WindowHandle(hwnd);
    }

    public IMonitorHandle GetByMonitorHandle(nint hwnd)
    {
        return new MonitorHandle(hwnd);
    }

    public IMonitorHandle GetMonitorByWindowHandle(nint hwnd)
    {
        // The nearest option yields a monitor even for a window outside every display, instead of
        // a null handle.
        var monitorHandle = User32.MonitorFromWindow(hwnd, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
