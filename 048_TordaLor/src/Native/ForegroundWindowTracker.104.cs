/*
 * Exposes the current foreground window handle as an observable property that announces a change
 * only when a different handle is assigned.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ForegroundWindowUpdateThrottlingDelay = TimeSpan.FromMilliseconds(250);
        
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // object.Equals treats two nulls as equal and otherwise uses the handle's own Equals,
            // so assigning an equal handle raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
