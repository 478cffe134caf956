/*
 * Wraps raw window and monitor handles in new handle objects on each call, with no caching.
 */
namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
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
        // The nearest-monitor option maps an off-screen window to the closest display instead of a
        // null handle.
        var monitorHandle = PInvoke.User32.MonitorFromWindow((IntPtr)windowHandle, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
