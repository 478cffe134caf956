using System;
using System.Drawing;
using PInvoke;
using TordaLor.Native;

namespace LorraLia.Tests.TordaLorNative;

/// <summary>
/// A window handle made in the test, so matchers run without Win32.
/// </summary>
internal sealed class TestWindowHandle : IWindowHandle
{
    public IntPtr Handle { get; init; } = new IntPtr(0x1234);

    public string Title { get; init; } = "Window";

    public int ProcessId { get; init; } = Environment.ProcessId;

    public string ProcessName { get; init; } = "process";

    public string CommandLine { get; init; }

    public Rectangle WindowBounds { get; init; }

    public User32.WindowStylesEx WindowStylesEx { get; init; }

    public bool IsVisible { get; init; } = true;

    public bool IsIconic { get; init; }
}
