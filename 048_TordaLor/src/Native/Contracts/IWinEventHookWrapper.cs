using System;

namespace TordaLor.Native;

/// <summary>
/// A system-wide WinEvent hook; the hook is installed while WhenWindowEventTriggered has subscribers.
/// </summary>
public interface IWinEventHookWrapper
{
    IObservable<WinEventHookData> WhenWindowEventTriggered { get; }
}
