/*
 * Keeps ForegroundWindow equal to the window the OS reports as foreground. It samples once a
 * second, and again after each burst of window hook events. Raw handles are compared first, so the
 * provider is only asked for a wrapper when the handle changes.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// Hook events closer than 250 ms apart collapse into one sample, taken once the burst goes
    /// quiet.
    /// </summary>
    private static readonly TimeSpan DebounceTimeSpan = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Repeated samples of the same window raise no change notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }

    public ForegroundWindowTracker(
        IWindowHandleProvider windowHandleProvider,
        IWinEventHookWrapper winEventHook,
        IScheduler scheduler)
    {
        // The one-second poll samples the foreground window even when no hook event arrives.
        var timerTicks = Observable
            .Interval(TimeSpan.FromSeconds(1), scheduler)
            .Select(x => new ReasonHolder<string>("Tick"));

        var hookEvents = winEventHook.WhenWindowEventTriggered
            .Select(x => new ReasonHolder<string>($"Hook - {x.EventId}"));

        var changes = Observable.Merge(timerTicks, hookEvents.Throttle(DebounceTimeSpan, scheduler));

        changes
            .Select(x => new ReasonWithForegroundWindow<string, IntPtr>(x.Reason, UnsafeNative.GetForegroundWindow()))
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => new WindowHandleWithReason<IWindowHandle, string>(windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason))
            .Subscribe(x => ForegroundWindow = x.WindowHandle)
            .AddTo(Anchors);
    }
}
