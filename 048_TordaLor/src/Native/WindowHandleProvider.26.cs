/*
 * Wraps raw window and monitor handles in new handle objects, and resolves the monitor that a
 * window is on.
 */
namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider {
    

    public IWindowHandle GetByWindowHandle(nint handle) {
        return new WindowHandle(handle);
    }

    public IMonitorHandle GetByMonitorHandle(nint handle) {
        return new MonitorHandle(handle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(nint handle) {
        // The nearest-monitor fallback returns a monitor even when the window lies off every
        // display.
        var monitorHandle = PInvoke.User32.MonitorFromWindow(handle, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
