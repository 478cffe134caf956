/*
 * Stores the current foreground window handle and raises a change notification only when a
 * different handle is assigned through the private setter.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Setting an equal handle returns early, so repeated assignments raise no change
            // event.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }

    private static readonly TimeSpan BufferTimeout = TimeSpan.FromMilliseconds(250);
}
