/*
 * Keeps the current foreground window handle as an observable property, which only this class can
 * set and which notifies listeners only when the handle changes.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan DefaultIntervalTime = TimeSpan.FromMilliseconds(250);
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals also accepts null on either side, so assigning an equal handle, or
            // null over null, returns early without a notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
