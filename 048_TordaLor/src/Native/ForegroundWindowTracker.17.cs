/*
 * Keeps ForegroundWindow in step with the operating system's foreground window. After a 250 ms
 * delay it reads the window once, then again on each WindowHookEvents item, wraps the raw handle
 * through the provider and assigns it, which raises PropertyChanged.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed partial class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Assigning the same handle again returns early, so subscribers see no change
                // notification.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                this.RaisePropertyChanged(nameof(ForegroundWindow));
            }
        }

        private static readonly TimeSpan Delay = TimeSpan.FromMilliseconds(250);

        public ForegroundWindowTracker(IWindowHandleProvider windowHandleProvider)
        {
            if (windowHandleProvider is null)
            {
                throw new ArgumentNullException(nameof(windowHandleProvider));
            }

            var hookEvents = WindowHookEvents
                .Select(x => new { Reason = $"Event {x.EventId}" });

            // The one-shot timer plus Concat gives a first read before any hook event has arrived.
            Observable.Timer(Delay)
                .Select(_ => new { Reason = "Initial injection" })
                .Select(x => Observable.Return(x).Concat(hookEvents))
                .Switch()
                .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
                .DistinctUntilChanged(x => x.ForegroundWindow)
                .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
                .Subscribe(x => ForegroundWindow = x.WindowHandle)
                .AddTo(Anchors);
        }
    }
}
