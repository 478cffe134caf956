/*
 * Keeps ForegroundWindow current by reading the foreground window after each window event and
 * again 250 ms later, wrapping changed handles through the handle provider and raising change
 * notification.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan WindowChangedDebounceInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public ForegroundWindowTracker(
        IWinEventDelegate winEventDelegate,
        IWindowHandleProvider windowHandleProvider)
    {
        // Each subscription starts its own timer, so every event gets a fresh 250 ms follow-up
        // check.
        var delayedCheck = Observable.Timer(WindowChangedDebounceInterval)
            .Select(x => new { Reason = "delayed check" });

        // Switch drops a pending delayed check when a newer event arrives; repeated identical
        // handles are filtered before lookup; Anchors ties the subscription's lifetime to this
        // object.
        winEventDelegate.WindowsEventSource
            .Select(eventData => new { Reason = $"{eventData.EventId} event" })
            .Select(x => Observable.Return(x).Concat(delayedCheck))
            .Switch()
            .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
            .SubscribeSafe(x => ForegroundWindow = x.WindowHandle, logger)
            .AddTo(Anchors);
    }

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Notifies subscribers only when the value actually differs.
        private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
