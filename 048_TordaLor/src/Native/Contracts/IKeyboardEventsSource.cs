using System;
using WindowsHook;

namespace TordaLor.Native;

/// <summary>
/// Keyboard and mouse input from a system-wide hook (System) and an application-only hook
/// (Application); each hook is installed while it has subscribers. The When* streams are the
/// system hook's events.
/// </summary>
public interface IKeyboardEventsSource
{
    IObservable<IKeyboardMouseEvents> System { get; }

    IObservable<IKeyboardMouseEvents> Application { get; }

    bool SystemHookIsActive { get; }

    bool AppHookIsActive { get; }

    IObservable<System.Windows.Forms.KeyEventArgs> WhenKeyDown { get; }

    IObservable<System.Windows.Forms.KeyEventArgs> WhenKeyUp { get; }

    IObservable<MouseEventExtArgs> WhenMouseDown { get; }

    IObservable<MouseEventExtArgs> WhenMouseUp { get; }

    IObservable<MouseEventExtArgs> WhenMouseWheel { get; }
}
