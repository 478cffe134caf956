using System;
using System.Drawing;
using PInvoke;

namespace TordaLor.Native;

/// <summary>
/// A top-level window as the trackers and matchers see it: its native handle, title, owning process
/// and styles. Two handles are equal when they wrap the same native handle.
/// </summary>
public interface IWindowHandle
{
    IntPtr Handle { get; }

    string Title { get; }

    int ProcessId { get; }

    string ProcessName { get; }

    string CommandLine { get; }

    Rectangle WindowBounds { get; }

    User32.WindowStylesEx WindowStylesEx { get; }

    bool IsVisible { get; }

    bool IsIconic { get; }
}
