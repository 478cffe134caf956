/*
 * Wraps raw window and monitor handles in handle objects. Each call builds a new wrapper, and
 * nothing is cached.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows;
using DynamicData;
using PInvoke;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using SystemEvents = Microsoft.Win32.SystemEvents;
using PDisplayMode = System.Drawing.Size;

namespace TordaLor.Native;

sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hwnd)
    {
        return new WindowHandle(hwnd);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr monitorPtr)
    {
        return new MonitorHandle(monitorPtr);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr hwnd)
    {
        // MONITOR_DEFAULTTONEAREST makes Windows return the monitor closest to the window even
        // when the window lies on no monitor, so an off-screen window still yields a monitor
        // handle.
        var monitorPtr = User32.MonitorFromWindow(hwnd, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorPtr);
    }
}
