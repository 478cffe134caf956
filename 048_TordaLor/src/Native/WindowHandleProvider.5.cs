/*
 * Wraps raw window and monitor handles in handle objects, and finds which monitor a given window
 * is on.
 */
using TordaLor.Prism;
using TordaLor.WinApi;

using PInvoke;

using System;
using System.Runtime.Versioning;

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
        // MONITOR_DEFAULTTONEAREST makes Windows return the nearest monitor, not a null handle,
        // when the window lies on no monitor.
        var monitorPointer = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorPointer);
    }
}
