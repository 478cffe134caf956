using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

/// <summary>
/// Each observable yields the shared hook while subscribed; the hook is created on first
/// subscription and disposed when the last subscription ends.
/// </summary>
public interface IHookManager
{
    IObservable<WindowsHook.IKeyboardMouseEvents> System { get; }
    IObservable<WindowsHook.IKeyboardMouseEvents> Application { get; }
}
