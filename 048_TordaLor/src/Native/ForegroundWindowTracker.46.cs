/*
 * Holds the current foreground window handle and raises a property-change notification when a
 * different handle is assigned.
 */
using System;
using TordaLor.Scaffolding;


namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow { get => foregroundWindow;
        private set
        {
            // Assigning a handle equal to the current one returns here, so subscribers are
            // notified only of actual changes.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            
            foregroundWindow = value; 
            RaisePropertyChanged();
        }
    }

    private static readonly TimeSpan UpdateTimeout = TimeSpan.FromMilliseconds(250);
}
