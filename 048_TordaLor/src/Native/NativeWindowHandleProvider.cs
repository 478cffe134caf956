/*
 * Turns raw window and monitor handles into new wrapper objects on each call, with no caching.
 */
using PInvoke;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint windowHandle)
    {
        return new WindowHandle(windowHandle);
    }

    public IMonitorHandle GetByMonitorHandle(nint monitorHandle)
    {
        return new MonitorHandle(monitorHandle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(nint windowHandle)
    {
        // MONITOR_DEFAULTTONEAREST resolves a window lying off every monitor to the closest one
        // rather than a null handle.
        var hMonitor = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(hMonitor);
    }
}
