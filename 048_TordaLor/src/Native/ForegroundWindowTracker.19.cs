/*
 * Keeps ForegroundWindow in step with the window that currently has focus. Foreground-change
 * events from a WinEvent hook and a fallback timer both trigger a read of the foreground handle.
 * New handles are resolved through the provider on the UI scheduler and assigned to the property.
 * The subscription is added to Anchors.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Popups;
using PropertyBinder;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        /// <summary>
        /// Polling period: between events, the foreground handle is re-read every 250 ms.
        /// </summary>
        private static readonly TimeSpan RefreshThreshold = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Setting an equal handle raises no PropertyChanged, so repeated resolutions stay
                // silent.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                RaisePropertyChanged(nameof(ForegroundWindow));
            }
        }

        public ForegroundWindowTracker(IWindowHandleProvider windowHandleProvider)
            =>
            OnFactoryInitialized(() =>
            {
                var source = Observable.Timer(TimeSpan.FromMilliseconds(500), RefreshThreshold)
                    .Select(x => new { Reason = string.Empty });

                // Each event, delayed 50 ms, emits once and then restarts the timer; Switch drops
                // the previous timer, so polling resumes 500 ms after the latest event.
                var observable = new WinEventHookWrapper(User32.WindowsEventHookType.EVENT_SYSTEM_FOREGROUND).Listen()
                    .Delay(TimeSpan.FromMilliseconds(50))
                    .Select(x => new { Reason = $"{x.EventId}" })
                    .Select(x => Observable.Return(x).Concat(source))
                    .StartWith(source)
                    .Switch();

                observable
                    .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
                    .DistinctUntilChanged(x => x.ForegroundWindow)
                    .ObserveOn(UiScheduler.Instance)
                    .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
                    .Subscribe(x => ForegroundWindow = x.WindowHandle)
                    .AddTo(Anchors);
            });
    }
}
