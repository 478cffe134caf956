/*
 * Wraps raw window and monitor handles in new objects and finds which monitor a window is on.
 */
using System;
using PInvoke;
using CoreMonitorOptions = PInvoke.User32.MonitorOptions;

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
        // The nearest-monitor option maps an off-screen window to the closest monitor rather than
        // to a null handle.
        var monitorHandle = User32.MonitorFromWindow(windowHandle, CoreMonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
