/*
 * Holds the current foreground window handle in a property that only this class can set, and
 * notifies listeners only when the stored handle actually changes.
 */
using System;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan throttleDelay = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Static Equals treats two nulls as equal and otherwise defers to the handle's own
                // Equals, so assigning an equal handle raises no change notification.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                this.RaisePropertyChanged();
            }
        }
    }
}
