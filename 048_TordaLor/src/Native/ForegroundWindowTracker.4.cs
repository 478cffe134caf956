/*
 * Tracks which window is in the foreground by combining WinEvent foreground notifications with
 * polling every 250 ms, and exposes the result as a property that raises change notifications.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan SleepBetweenChecks = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // An equal handle leaves the field as it is and raises no change notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }

    public ForegroundWindowTracker(IWindowHandleProvider windowHandleProvider)
    {
        var periodicChecks = Observable.Interval(SleepBetweenChecks)
            .Select(x => new { Reason = "WinEvent not triggered" });

        // Each hook event starts with one immediate check and then restarts polling, because
        // Switch drops the previous interval, so polling resumes 250 ms after the latest event.
        // DistinctUntilChanged on the raw handle means the provider is only asked for a wrapper
        // when the handle actually changes. The subscription is added to Anchors so it ends with
        // this object.
        WinEventHook.GetForegroundEvents()
            .Select(hookData => new { Reason = $"WinEvent triggered by event {hookData.EventId}" })
            .Select(x => Observable.Return(x).Concat(periodicChecks))
            .Switch()
            .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
            .Subscribe(x => ForegroundWindow = x.WindowHandle)
            .AddTo(Anchors);
    }
}
