/*
 * Keeps the current foreground window handle and raises a property-change notification only when a
 * different handle is assigned through its private setter.
 */
namespace TordaLor.Native
{
    using TordaLor.Scaffolding;

    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using H = TordaLor.Native.WinEventHookWrapper;

    using PInvoke;

    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan ThrottlingPeriod = TimeSpan.FromMilliseconds(250);
        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set 
            { 
                // Object.Equals treats two nulls as equal and otherwise uses the handle's own
                // Equals, so assigning an equal handle raises no notification.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                RaisePropertyChanged(nameof(ForegroundWindow));
            }
        }
    }
}
