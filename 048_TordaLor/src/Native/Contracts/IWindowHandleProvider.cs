using System;

namespace TordaLor.Native;

/// <summary>
/// Wraps native window and monitor handles into handle objects.
/// </summary>
public interface IWindowHandleProvider
{
    IWindowHandle GetByWindowHandle(IntPtr hwnd);

    IMonitorHandle GetByMonitorHandle(IntPtr hMonitor);

    /// <summary>
    /// The monitor that holds the window, or the nearest one when it lies on none.
    /// </summary>
    IMonitorHandle GetMonitorByWindowHandle(IntPtr hwnd);
}
