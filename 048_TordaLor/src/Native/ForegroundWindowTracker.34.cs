using System;
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

/// <summary>
///     WindowHooks operate in a thread which created them;
///     WindowHooks re-register on application restart;
///     HookProcedure must not execute to long
///     While hook is active, the system performs these steps:
///     The hook procedure is called on the same thread where hook was created.
///     In this thread the doors are kept closed, which prevents usage of the Invoke method.
///     The state of the system (active window, keyboard state, ...) may or may not be already modified by the event.
///     HookProcedure codes:
///     http://www.pinvoke.net/default.aspx/Constants/WinEvent.html
///     http://msdn.microsoft.com/en-GB/library/windows/desktop/ms646350%28v=vs.85%29.aspx
/// </summary>
internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// Interval of 250 ms between foreground window checks.
    /// </summary>
    private static readonly TimeSpan DetectionInterval = TimeSpan.FromMilliseconds(250);
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Equals skips the update and the change notification when the handle is unchanged, so
            // watchers only hear about real switches; it also treats two nulls as equal.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            // The field is assigned before RaisePropertyChanged so that handlers reading
            // ForegroundWindow see the new window.
            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
