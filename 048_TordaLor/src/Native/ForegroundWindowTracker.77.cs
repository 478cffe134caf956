/*
 * Keeps ForegroundWindow in step with the system foreground window. It reads the window once at
 * start, again on each WinEvent from the hook loop, and once more after 250 ms without events.
 * Readings with the same raw handle as the last one are dropped, and new ones are mapped through
 * the window handle provider before being stored.
 */
using System;
using System.Reactive.Linq;
using JetBrains.Annotations;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ForegroundWindowTrackingStopTimeout = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public ForegroundWindowTracker(
        [NotNull] IHookEventLoop hookEventLoop,
        [NotNull] IWindowHandleProvider windowHandleProvider)
    {
        Log.Debug($"[{this}] ->");

        // Share gives the direct path and the throttled path one common subscription to WinEvents.
        var hookObservable = hookEventLoop.WinEvents
            .Select(x => new { Reason = $"WinEvent {x.EventId}" })
            .Share();

        // Throttle passes on an event only after 250 ms of quiet, so a burst of events ends with
        // one final re-read.
        var idleObservable = hookObservable
            .Throttle(ForegroundWindowTrackingStopTimeout, SchedulerProvider.ThreadPool);

        // A zero-delay timer runs the first read on the thread pool, and later reads come from the
        // merged event streams.
        var startObservable = Observable.Timer(TimeSpan.Zero, SchedulerProvider.ThreadPool)
            .Select(x => new { Reason = "Initial state" })
            .SelectMany(x => Observable.Concat(Observable.Return(x), Observable.Merge(hookObservable, idleObservable)));

        startObservable
            .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => new
            {
                WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow),
                x.Reason
            })
            .Subscribe(x =>
            {
                ForegroundWindow = x.WindowHandle;
            }, Log.HandleException)
            .AddTo(Anchors);
    }

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Skipping equal values means PropertyChanged is raised only when the stored window
            // really changes.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
