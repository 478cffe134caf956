/*
 * Keeps the current foreground window handle and raises a change notification when a different
 * handle is assigned.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class NativeForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ForegroundWindowDebounceInterval = TimeSpan.FromMilliseconds(250);
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals also handles nulls, so assigning an equal handle, or null over null,
            // sends no notification to subscribers.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
