/*
 * Exposes the current foreground window handle as an observable property whose private setter
 * stores a new handle and raises a change notification only when it differs from the stored one.
 */
using System;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ForegroundPollingInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static object.Equals tolerates null on either side, so setting null when the handle
            // is already null raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
