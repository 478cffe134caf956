/*
 * Tracks which native window is in the foreground by polling on a 250 ms clock and also re-reading
 * it on each foreground win-event hook message, publishing the resolved handle through the
 * ForegroundWindow property.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using TordaLor.Communications;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.System;
using PInvoke;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// Polling interval, so a foreground change that no hook message reports is still picked up
    /// within this period.
    /// </summary>
    private static readonly TimeSpan AggregationPeriod = TimeSpan.FromMilliseconds(250);
    private IWindowHandle foregroundWindow;

    public ForegroundWindowTracker(IMessageBus messageBus, IWindowHandleProvider windowHandleProvider, IClock clock, IScheduler uiScheduler)
    {
        Log.Debug($"[ForegroundWindowTracker] Starting");
        var foregroundChanges = messageBus
            .Observe<WinEventHookData>(HookEvents.EventSystemForeground)
            .Select(x => new { Reason = $"windows-hook-{x.EventId}" });
        // StartWithDefault gives an immediate first read. Each tick starts a new inner stream: a
        // "timer" read, then every hook event until the next tick, when Switch drops it.
        // DistinctUntilChanged compares raw OS handles, so the provider lookup and log run only
        // when the handle differs from the last read.
        clock
            .Tick(AggregationPeriod)
            .StartWithDefault()
            .Select(x => new { Reason = "timer" })
            .Select(x => Observable.Return(x).Concat(foregroundChanges))
            .Switch()
            .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
            .Subscribe(
                x =>
                {
                    Log.Debug($"[ForegroundWindowTracker] Foreground window changed, reason: {x.Reason}, new handle: {x.WindowHandle}");
                    ForegroundWindow = x.WindowHandle;
                }, error => Log.Error($"Unhandled exception in foreground window tracker", error));
    }

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
