/*
 * Exposes the current foreground window handle as a property whose setter is private and which
 * raises a change notification only when the stored handle changes.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ForegroundWindowPolling = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static object.Equals counts two nulls as equal and otherwise uses the handle's own
            // Equals, so assigning an equal handle raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
