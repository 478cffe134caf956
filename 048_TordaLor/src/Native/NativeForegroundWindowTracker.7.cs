/*
 * Holds the current foreground window handle and raises a property-changed notification only when
 * a newly assigned value differs from the stored one.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class NativeForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ForegroundWindowUpdateDebounceTime = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals also treats two nulls as equal, so assigning null when the value
            // is already null, or assigning an equal handle, raises nothing.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
