/*
 * Wraps raw native handles in objects; a window handle is first resolved to the monitor it is on,
 * then wrapped.
 */
using System;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new ConstantProvider(handle);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr handle)
    {
        return new MonitorHandle(handle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr handle)
    {
        // MONITOR_DEFAULTTONEAREST returns the closest monitor when the window touches none,
        // instead of a null handle.
        var monitor = User32.MonitorFromWindow(
            handle,
            User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitor);
    }
}
