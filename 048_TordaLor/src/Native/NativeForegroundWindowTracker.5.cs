/*
 * Publishes the current foreground window as a property that raises change notifications. Roughly
 * 250 ms after construction an initial reading is taken, followed by one for each system
 * foreground event. Each reading asks the OS for the actual foreground handle, drops repeats, maps
 * it to an IWindowHandle and assigns it on the UI scheduler.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class NativeForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// The delay before the first reading gives the property a value even if no foreground event
    /// ever fires.
    /// </summary>
    private static readonly TimeSpan ForegroundWindowTimeout = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public NativeForegroundWindowTracker(
        IWindowTracker windowTracker,
        IWindowHandleProvider windowHandleProvider,
        IScheduler uiScheduler)
    {
        var initialSource = Observable.Timer(ForegroundWindowTimeout)
            .Select(_ => new ReasonHolder<string>("Initial window detected"));

        var windowSequence = windowHandleProvider.WhenEventRaised(PInvoke.User32.WindowsEventHookType.EVENT_SYSTEM_FOREGROUND)
            .Select(x => new ReasonHolder<string>($"Foreground window has been changed to {x.EventId}"));
        
        var observable = initialSource
            .SelectSwitch(x => Observable.Return(x).Concat(windowSequence))
            .Select(x => new ForegroundReason<string, nint>(x.Reason, UnsafeNative.GetForegroundWindow()))
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => new WindowReason<IWindowHandle, string>(windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason))
            .ObserveOn(uiScheduler)
            .Subscribe(x => ForegroundWindow = x.WindowHandle);
        Anchors.Add(observable);
    }

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // This guard stops a notification when two different raw handles map to equal
            // IWindowHandle values.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
