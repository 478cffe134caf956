/*
 * Wraps raw window and monitor handles in handle objects, finding a window's monitor through Win32
 * MonitorFromWindow.
 */
namespace TordaLor.Native;

using PInvoke;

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

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr handle)
    {
        // MONITOR_DEFAULTTONEAREST yields the closest monitor rather than null when the window is
        // off-screen.
        IntPtr monitorHandle = global::PInvoke.User32.MonitorFromWindow(hwnd: handle, dwFlags: User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
