/*
 * Holds the current foreground window handle and raises a property-change notification only when a
 * different handle is assigned.
 */
using System;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ObserveInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals also handles null, so assigning the same handle again, or null
            // when already null, raises no change event.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
