/*
 * Keeps ForegroundWindow current by checking the OS foreground window whenever a WinEvent fires
 * and then polling every 250 ms until the next event. Raw handles are de-duplicated before being
 * resolved through the provider, and the result is stored in the property, which notifies
 * listeners on change.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Native.WindowProvider;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan InactiveInterval = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;

        public ForegroundWindowTracker(
            IWindowHandleProvider windowHandleProvider)
        {
            var periodicCheck = Observable.Interval(InactiveInterval)
                .Select(_ => new {Reason = "Timer"});

            WinEventHook.Instance.WhenWinEventFired
                .Select(x => new {Reason = $"Event: {x.EventId}"})
                .Select(x => Observable.Return(x).Concat(periodicCheck))
                .Switch()
                .Select(x => new {x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow()})
                .DistinctUntilChanged(x => x.ForegroundWindow)
                .Select(x => new {WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), Reason = x.Reason})
                .Do(x =>
                {
                    ForegroundWindow = x.WindowHandle;
                    Logger.Debug($"{x.Reason}, Foreground window: {ForegroundWindow?.ToString() ?? "(null)"}");
                })
                .Retry()
                .SubscribeToTerminateWhenDisposed(Lifetime);
        }

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Skipping equal values keeps property-change notifications limited to real
                // changes.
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
