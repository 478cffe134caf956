/*
 * Keeps ForegroundWindow in step with the operating system's foreground window. It re-reads that
 * window once at startup, on each window event from the hook, and again after a short delay. Only
 * a change in the raw handle gets resolved through the provider and stored.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// How long after each trigger the foreground window is read a second time.
    /// </summary>
    private static readonly TimeSpan ProbeDelay = TimeSpan.FromMilliseconds(250);

    public ForegroundWindowTracker(
        IWindowHandleProvider windowHandleProvider,
        IWinEventHook winEventHook)
    {
        var timeout = Observable.Timer(ProbeDelay).Select(x => new { Reason = "OnTimeout" });
        winEventHook
            .WhenWindowEvent
            .Select(x => new { Reason = $"EventId: {x.EventId}" })
            .StartWithItem(new { Reason = $"OnStart {DateTimeOffset.Now.ToUnixTimeMilliseconds()}" })
            .ObserveOn(UiThreadScheduler)
            .Select(x => Observable.Return(x).Concat(timeout))
            .Switch()
            .Select(x => new { Reason = x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), Reason = x.Reason })
            .ObserveOn(UiThreadScheduler)
            .Subscribe(x => ForegroundWindow = x.WindowHandle)
            .AddTo(Anchors);
    }

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
