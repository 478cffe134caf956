/*
 * Publishes the current foreground window as a reactive property. Each foreground-change event
 * starts a fresh 250 ms poll of the native foreground handle. Repeated handles are dropped, and
 * the rest are resolved on a background scheduler into the stored property. The subscription lives
 * until Anchors is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using JetBrains.Annotations;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class NativeForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;
        
    /// <summary>
    /// The first tick fires 250 ms after a focus event, then every 250 ms until the next event.
    /// </summary>
    private static readonly TimeSpan RateLimit = TimeSpan.FromMilliseconds(250);

    public NativeForegroundWindowTracker(
        [NotNull] IWindowHandleProvider windowHandleProvider,
        [NotNull] IWinEventHookManager winEventHookManager,
        [NotNull] ITimerFactory timerFactory,
        [NotNull] ISchedulerProvider schedulerProvider)
    {
        // Sometimes the foreground window becomes NULL, but there is still focused window on main screen, so we need to tell that focus is there
        var tick = Observable.Timer(RateLimit, RateLimit, timerFactory.TimerThreadLoop).Select(_ => new { Reason = "tick" });

        // Concat emits the event immediately, then the ticks; Switch cancels the previous event's
        // ticks, so only one poll runs at a time.
        winEventHookManager.CreateObservable(WindowsEventHookType.EVENT_SYSTEM_FOREGROUND)
            .Select(x => new { Reason = $"focus changed:  {x.EventId}" })
            .Select(x => Observable.Concat(Observable.Return(x), tick))
            .Switch()
            .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .ObserveOn(schedulerProvider.BackgroundNotSuspended)
            .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
            .Subscribe(x => ForegroundWindow = x.WindowHandle)
            .AddTo(Anchors);
    }

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Notifies subscribers only when the resolved handle differs from the stored one.
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
