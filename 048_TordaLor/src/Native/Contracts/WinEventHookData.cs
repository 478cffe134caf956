using System;
using PInvoke;

namespace TordaLor.Native;

/// <summary>
/// One window event as a WinEvent hook reports it.
/// </summary>
public sealed record WinEventHookData(User32.WindowsEventHookType EventId, IntPtr WindowHandle);
