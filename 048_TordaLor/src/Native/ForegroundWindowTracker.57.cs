/*
 * Keeps the current foreground window handle as an observable property and raises a change
 * notification only when a different handle is assigned.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals handles null on either side, so reassigning the same handle, or null
            // over null, sends no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }

    private static readonly TimeSpan updateAggregationInterval = TimeSpan.FromMilliseconds(250);
}
