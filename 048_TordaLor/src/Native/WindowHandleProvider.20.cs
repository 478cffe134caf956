/*
 * Wraps raw window and monitor handles in new handle objects, and finds the monitor a window is on
 * through Win32's MonitorFromWindow.
 */
using DynamicData;
using Microsoft.Extensions.DependencyInjection;
using PInvoke;
using TordaLor.Common;
using TordaLor.Prism;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint windowHandle) => new WindowHandle(windowHandle);

    public IMonitorHandle GetByMonitorHandle(nint monitorHandle) => new MonitorHandle(monitorHandle);

    public IMonitorHandle GetMonitorByWindowHandle(nint windowHandle)
    {
        // MONITOR_DEFAULTTONEAREST makes the call return the nearest monitor, not a null handle,
        // when the window lies on no monitor.
        var monitorHandle = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
