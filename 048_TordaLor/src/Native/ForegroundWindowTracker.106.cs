/*
 * Tracks which window is in the foreground. Each hook event triggers an immediate read of the
 * native foreground handle, followed by polling every 250 ms. Reads of an unchanged handle are
 * dropped, and new ones are resolved through the provider into the property. Nothing is read
 * before the first hook event.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(250);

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
        ISchedulerProvider schedulerProvider,
        IWinEventHookWrapper winEventHookWrapper)
    {
        // Each subscription starts a fresh timer, so every event restarts the 250 ms schedule.
        var pollReasons = Observable.Interval(PollInterval)
            .Select(x => new ReasonBox<string>("Periodic check"));

        disposables.Add(
            winEventHookWrapper.WinEventHook
                .Select(x => new ReasonBox<string>($"Event: {x.EventId}"))
                .Select(x => Observable.Return(x).Concat(pollReasons))
                .Switch()
                .Select(x => new ForegroundChange<string, nint>(x.Reason, UnsafeNative.GetForegroundWindow()))
                .DistinctUntilChanged(x => x.ForegroundWindow)
                .Select(x => new WindowReason<IWindowHandle, string>(windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason))
                .Subscribe(x => ForegroundWindow = x.WindowHandle));
    }
}
