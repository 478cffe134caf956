/*
 * Wraps raw native window and monitor handles in handle objects, building a new wrapper on every
 * call; the monitor of a window comes from a User32 lookup.
 */
namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint windowHandle) {
        return new WindowHandle(windowHandle);
    }
    
    public IMonitorHandle GetByMonitorHandle(nint monitorHandle) {
        return new MonitorHandle(monitorHandle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(nint windowHandle)
    {
        // MONITOR_DEFAULTTONEAREST makes a window lying off every monitor resolve to the nearest
        // one instead of a null handle.
        var monitorHandle = PInvoke.User32.MonitorFromWindow(windowHandle, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
