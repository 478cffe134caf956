using System;
using System.Reactive.Linq;
using WindowsHook;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
using KeyEventHandler = System.Windows.Forms.KeyEventHandler;

namespace TordaLor.Native;

public sealed partial class KeyboardEventsSource
{
    public IObservable<KeyEventArgs> WhenKeyDown => FromSystemHook<KeyEventHandler, KeyEventArgs>(
        handler => (_, args) => handler(args), (hook, handler) => hook.KeyDown += handler, (hook, handler) => hook.KeyDown -= handler);

    public IObservable<KeyEventArgs> WhenKeyUp => FromSystemHook<KeyEventHandler, KeyEventArgs>(
        handler => (_, args) => handler(args), (hook, handler) => hook.KeyUp += handler, (hook, handler) => hook.KeyUp -= handler);

    public IObservable<MouseEventExtArgs> WhenMouseDown => FromSystemHook<EventHandler<MouseEventExtArgs>, MouseEventExtArgs>(
        handler => (_, args) => handler(args), (hook, handler) => hook.MouseDownExt += handler, (hook, handler) => hook.MouseDownExt -= handler);

    public IObservable<MouseEventExtArgs> WhenMouseUp => FromSystemHook<EventHandler<MouseEventExtArgs>, MouseEventExtArgs>(
        handler => (_, args) => handler(args), (hook, handler) => hook.MouseUpExt += handler, (hook, handler) => hook.MouseUpExt -= handler);

    public IObservable<MouseEventExtArgs> WhenMouseWheel => FromSystemHook<EventHandler<MouseEventExtArgs>, MouseEventExtArgs>(
        handler => (_, args) => handler(args), (hook, handler) => hook.MouseWheelExt += handler, (hook, handler) => hook.MouseWheelExt -= handler);

    /// <summary>
    /// The events of the system hook; subscribing holds the shared hook, so it stays installed while
    /// any of these streams is listened to.
    /// </summary>
    private IObservable<TArgs> FromSystemHook<THandler, TArgs>(
        Func<Action<TArgs>, THandler> conversion,
        Action<IKeyboardMouseEvents, THandler> addHandler,
        Action<IKeyboardMouseEvents, THandler> removeHandler)
    {
        return System.Select(hook => Observable.FromEvent(conversion, handler => addHandler(hook, handler), handler => removeHandler(hook, handler))).Switch();
    }
}
