/*
 * Holds the current foreground window handle and raises a ReactiveUI property-changed notification
 * only when the assigned handle differs from the stored one.
 */
using System;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan RefreshPeriod = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;
        public IWindowHandle ForegroundWindow {
            get => foregroundWindow;
            private set
            {
                // The static Equals accepts null on either side, so going from null to null raises
                // nothing.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }
                
                foregroundWindow = value;
                this.RaisePropertyChanged(nameof(ForegroundWindow));
            }
        }
    }
}
