/*
 * Keeps ForegroundWindow current by reading the OS foreground window once at startup and again on
 * each 250 ms poll tick or foreground, focus or move/size-end hook event. Repeated identical raw
 * handles are filtered out before the provider wraps them, and the subscription is released
 * through Anchors.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed partial class ForegroundWindowTracker
{
    public ForegroundWindowTracker(IWindowHandleProvider windowHandleProvider)
    {
        var windowEventsProvider = new WindowEventsHookThread(0);
        windowEventsProvider.AddWindowEventHook(User32.WindowsEventHookType.EVENT_SYSTEM_FOREGROUND, OnHookEvent);
        windowEventsProvider.AddWindowEventHook(User32.WindowsEventHookType.EVENT_OBJECT_FOCUS, OnHookEvent);
        windowEventsProvider.AddWindowEventHook(User32.WindowsEventHookType.EVENT_SYSTEM_MOVESIZEEND, OnHookEvent);

        var pollingTimer = Observable
            .Timer(ForegroundWindowRefreshInterval, ForegroundWindowRefreshInterval)
            .Select(x => new { Reason = "Timer" });

        var hookEvents = windowEventsProvider.EventObservable
            .Select(x => new { Reason = $"Hook{x.EventId}" });
        
        // The initial element sets the property right away instead of waiting for the first tick.
        // DistinctUntilChanged compares raw handles, so provider lookups happen only when the
        // window changes.
        Observable.Return(new { Reason = "Initial" })
            .Concat(pollingTimer.Merge(hookEvents))
            .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
            .Subscribe(x => ForegroundWindow = x.WindowHandle)
            .AddTo(Anchors);
    }
}
