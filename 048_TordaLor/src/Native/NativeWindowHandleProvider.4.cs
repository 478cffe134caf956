/*
 * Turns raw window and monitor handles into handle objects, building a new object on each call;
 * finding a window's monitor asks User32 and then reuses the monitor-handle path.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using PInvoke;
using TordaLor;

namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new NativeWindowHandle(windowHandle);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr monitorHandle)
    {
        return new MonitorHandle(monitorHandle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr windowHandle)
    {
        // MONITOR_DEFAULTTONEAREST makes the call return the nearest monitor when the window lies
        // on no monitor, instead of a null handle.
        var monitorHandle = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
