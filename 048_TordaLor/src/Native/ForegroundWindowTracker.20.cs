/*
 * Tracks the foreground window by reading it from the OS after every window event and on a 250 ms
 * poll. The result is exposed as a property that raises change notifications. Each reading is
 * compared with the last raw handle, and only a changed handle is resolved through the provider
 * and stored.
 */
using System;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.WindowsHook;
using TordaLor.WindowsHook.Lowlevel;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private IWindowHandle foregroundWindow;
        private static readonly TimeSpan DelayAfterEvent = TimeSpan.FromMilliseconds(250);

        public ForegroundWindowTracker(IWindowHandleProvider windowHandleProvider)
        {
            Log.Debug($"[ForegroundWindowTracker] Starting foreground window tracking, " +
                      $"initial foreground window: {User32.GetForegroundWindow()}");
            var periodicCheck = Observable
                .Interval(DelayAfterEvent)
                .Select(x => new { Reason = "Interval" });
            WinEventHook
                .WhenWinEvent()
                .Select(x => new { Reason = $"Received event in foreground window tracker, eventId: {x.EventId}" })
                .Select(x => x)
                .Select(x => Observable.Return(x).Concat(periodicCheck))
                .Switch()
                .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
                .DistinctUntilChanged(x => x.ForegroundWindow)
                .Select(x => new
                {
                    WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow),
                    x.Reason
                })
                .SubscribeSafe(x =>
                {
                    Log.Debug($"[ForegroundWindowTracker] Changed foreground window by event '{x.Reason}' " +
                              $"from {ForegroundWindow} to {x.WindowHandle}");
                    ForegroundWindow = x.WindowHandle;
                }, Log.HandleUiException)
                .AddTo(Anchors);
        }

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Handles are compared by Equals, so an equal handle object raises no
                // notification.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref foregroundWindow, value);
            }
        }
    }
}
