/*
 * Holds the current foreground window handle and raises a ReactiveUI property-changed notification
 * only when the private setter receives a different handle.
 */
using System;
using System.ComponentModel;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker, INotifyPropertyChanged
{
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Returning early on an equal handle keeps subscribers from getting repeated
            // notifications when the same window is assigned again.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }

    private static readonly TimeSpan UpdatePeriod = TimeSpan.FromMilliseconds(250);
}
