/*
 * Turns raw Win32 handles into window and monitor wrapper objects, building a new wrapper on every
 * call.
 */
using PInvoke;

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

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr handle)
    {
        // The nearest-monitor option means a window on no display still yields the closest monitor
        // rather than a null handle.
        var result = User32.MonitorFromWindow(handle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(result);
    }
}
