/*
 * Holds the current foreground window handle as an observable property that tells listeners only
 * about real changes, and declares a fixed 250 ms sampling period.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;
using static PInvoke.User32;
namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private IWindowHandle foregroundWindow;
        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Returning early on an equal handle means reporting the same window again raises
                // no change notification.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }
                foregroundWindow = value;
                RaisePropertyChanged();
            }

        }
        private static readonly TimeSpan SamplingPeriod = TimeSpan.FromMilliseconds(250.0);
    }
}
