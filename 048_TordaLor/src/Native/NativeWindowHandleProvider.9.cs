/*
 * Wraps raw window and monitor pointers in new handle objects and resolves a window's monitor
 * through Win32.
 */
namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr monitorHandle)
    {
        return new MonitorHandle(monitorHandle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr windowHandle)
    {
        // For a window on no monitor, the nearest monitor is returned instead of a null handle.
        var monitorHandle = PInvoke.User32.MonitorFromWindow(windowHandle, PInvoke.User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
