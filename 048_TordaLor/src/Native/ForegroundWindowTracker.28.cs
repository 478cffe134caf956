/*
 * Mirrors the operating system's foreground window into ForegroundWindow. The handle is read once
 * at construction and again 250 ms after each aggregator WinEvent. Repeated handles are dropped,
 * and new ones are resolved through the provider and assigned on the scheduler.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Threading;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// An event at t=0 leads to a foreground read at t=250 ms.
    /// </summary>
    private static readonly TimeSpan DelayOnActivation = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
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
        IWindowChangedAggregator windowChangedAggregator,
        IScheduler? scheduler = default)
    {
        // By default, updates land on the dispatcher of the constructing thread, so the property
        // change is raised there.
        scheduler ??= new DispatcherScheduler(Dispatcher.CurrentDispatcher);
        var windowActivatedWatchdog = windowChangedAggregator.WinEventAsObservable
            .Select(x => new { Reason = $"WinEvent.{x.EventId}" });

        Observable.Return(0L)
            .Select(x => new { Reason = "Initial" })
            .SelectMany(x => Observable.Return(x).Concat(windowActivatedWatchdog.Delay(DelayOnActivation)))
            .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
            .ObserveOn(scheduler)
            .Subscribe(x => ForegroundWindow = x.WindowHandle)
            .AddTo(Anchors);
    }
}
