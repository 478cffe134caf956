/*
 * Wraps raw window and monitor handles in handle objects. The window-to-monitor lookup asks Win32
 * for the window's monitor and wraps the result through GetByMonitorHandle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using PInvoke;
using Unity;
using Rect = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;

namespace TordaLor.Native;

public sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new WindowHandle(handle);
    }

    public IMonitorHandle GetByMonitorHandle(IntPtr handle)
    {
        return new MonitorHandle(handle);
    }

    public IMonitorHandle GetMonitorByWindowHandle(IntPtr handle)
    {
        // With MONITOR_DEFAULTTONEAREST, a window that lies on no monitor still yields the closest
        // monitor instead of a null handle.
        var monitorHandle = User32.MonitorFromWindow(handle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
        return GetByMonitorHandle(monitorHandle);
    }
}
