/*
 * Wraps raw native handles in window or monitor handle objects, creating a new wrapper on every
 * call.
 */
namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint ptr)
    {
        return new WindowHandle(ptr);
    }

    public IMonitorHandle GetByMonitorHandle(nint ptr)
    {
        return new MonitorHandle(ptr);
    }

    public IMonitorHandle GetMonitorByWindowHandle(nint ptr)
    {
        // MONITOR_DEFAULTTONEAREST resolves a window lying off every display to the nearest
        // monitor rather than a null handle.
        var hMonitor = PInvoke.User32.MonitorFromWindow(ptr, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(hMonitor);
    }
}
