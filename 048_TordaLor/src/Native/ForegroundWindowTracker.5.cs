/*
 * Holds the current foreground window handle as a property that raises a change notification only
 * when a different handle is assigned.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan ForegroundUpdateTimeout = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;
        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // The static Equals treats two nulls as equal, so assigning null again, or the
                // same handle, raises no notification.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                RaisePropertyChanged();
            }
        }
    }
}
