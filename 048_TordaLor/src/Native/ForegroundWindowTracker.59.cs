/*
 * Holds the current foreground window handle, notifying observers through its private setter only
 * when the handle changes.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan DelayPeriod = TimeSpan.FromMilliseconds(250);
        
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals also compares nulls, so assigning the same handle again raises no
            // notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
                
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
