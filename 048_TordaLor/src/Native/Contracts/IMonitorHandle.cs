using System;

namespace TordaLor.Native;

/// <summary>
/// A display monitor by its native handle.
/// </summary>
public interface IMonitorHandle
{
    IntPtr Handle { get; }
}
