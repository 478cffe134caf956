/*
 * Keeps ForegroundWindow pointing at the wrapped handle of the current OS foreground window. It
 * reads the raw handle once at start and after each window event, then again every 250 ms until
 * the next event. Only changes in that raw handle reach the provider lookup and the property
 * setter.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ForceTrackInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public ForegroundWindowTracker(IWindowHandleProvider windowHandleProvider)
    {
        var forceTrack = Observable
            .Timer(TimeSpan.Zero, ForceTrackInterval, RxApp.TaskpoolScheduler)
            .Select(_ => "Force track interval");

        // Each event is turned into a fresh timer sequence, and Switch drops the previous one, so
        // the 250 ms polling restarts from the latest event.
        var eventSource = Observable.Return("Initial")
            .Merge(ActiveWindowTracker
                .WhenWindowEvent
                .Select(x => $"Window state changed: {x.EventId}"))
            .Select(x => Observable.Return(x).Concat(forceTrack))
            .Switch()
            .Select(x => (Reason: x, ForegroundWindow: UnsafeNative.GetForegroundWindow()));

        // Raw handles are compared here, so GetByWindowHandle runs only when the foreground window
        // actually changes, not on every poll.
        var windowHandleObservable = eventSource
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => (WindowHandle: windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason))
            .Publish()
            .RefCount();

        windowHandleObservable
            .Subscribe(x => ForegroundWindow = x.WindowHandle)
            .AddTo(Anchors);
    }

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Skips PropertyChanged when the provider hands back a wrapper equal to the current
            // one.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
