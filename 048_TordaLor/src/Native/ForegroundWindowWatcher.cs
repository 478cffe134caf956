/*
 * Keeps the current foreground window handle and notifies listeners when ForegroundWindow changes;
 * only code inside the class can assign it.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowWatcher : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Assigning an equal handle returns early, so no change notification fires.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);
}
