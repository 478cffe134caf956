/*
 * Wraps raw window and monitor handles in new handle objects on every call, and finds the monitor
 * showing a window.
 */
using System;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle) => new WindowHandle(windowHandle);

    public IMonitorHandle GetByMonitorHandle(IntPtr monitorHandle) => new MonitorHandle(monitorHandle);

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr windowHandle)
    {
        // The nearest option maps a window lying off every screen to a monitor instead of null.
        var monitorHandle = MonitorFromWindow(windowHandle, MonitorOptions.MONITOR_DEFAULTTONEAREST);

        return GetByMonitorHandle(monitorHandle);
    }
}
