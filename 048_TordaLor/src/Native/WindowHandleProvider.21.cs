/*
 * Wraps raw native handles in new window or monitor handle objects on each call.
 */
using TordaLor.Native;
using PInvoke;


namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint handle)
    {
        return new WindowHandle(handle);
    }

    public IMonitorHandle GetByMonitorHandle(nint handle)
    {
        return new MonitorHandle(handle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(nint handle)
    {
        // The nearest-monitor option means a window lying off every display still maps to a
        // monitor rather than null.
        var monitorHandle = User32.MonitorFromWindow(handle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
