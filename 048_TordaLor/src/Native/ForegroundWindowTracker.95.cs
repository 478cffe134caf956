/*
 * Holds the current foreground window handle and raises a property-changed notification only when
 * a different handle is assigned.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals also accepts null on either side, so setting the same handle twice
            // raises no event.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
    
    private IWindowHandle foregroundWindow;

    private static readonly TimeSpan FocusEventThrottle = TimeSpan.FromMilliseconds(250);
}
