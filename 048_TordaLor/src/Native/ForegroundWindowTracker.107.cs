/*
 * Holds the current foreground window handle and notifies property-change listeners only when its
 * private setter receives a value that differs from the stored one.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan TimerRetryPeriod = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The two-argument Equals treats two nulls as equal, so setting null when no window is
            // stored raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
