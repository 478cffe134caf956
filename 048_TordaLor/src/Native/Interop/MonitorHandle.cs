using System;

namespace TordaLor.Native;

/// <summary>
/// A display monitor by its native handle; equal when the handles are.
/// </summary>
internal sealed record MonitorHandle(IntPtr Handle) : IMonitorHandle;
