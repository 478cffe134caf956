/*
 * Keeps ForegroundWindow in step with the active desktop window. One read at startup and another
 * on each foreground or focus win event query the native foreground handle, map it through the
 * window handle provider and assign it to the property, which notifies listeners. The subscription
 * lives in Anchors, so disposal stops updates.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Scaffolding;
using TordaLor.Services;
using System.Reactive.Linq;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan LowerBound = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;
        
    public ForegroundWindowTracker(
        IScheduler uiScheduler,
        IWinEventHook eventHook,
        IWindowHandleProvider windowHandleProvider)
    {
        var platformHookChanged = eventHook.WhenWinEvent
            .Where(x => x.EventId is PInvoke.User32.WindowsEventHookType.EVENT_SYSTEM_FOREGROUND or PInvoke.User32.WindowsEventHookType.EVENT_OBJECT_FOCUS)
            .Select(x => $"Event:{x.EventId}");

        // Emitting Startup first fills the property during construction instead of waiting for the
        // first focus change.
        var startRead = Observable.Return("Startup")
            .Concat(platformHookChanged);

        startRead
            .Select(x => new { ForegroundWindow = UnsafeNative.GetForegroundWindow(), Reason = x})
            .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), Reason = x.Reason })
            .Do(x => ForegroundWindow = x.WindowHandle)
            .SubscribeToLog(x => Log.Debug(() => $"Foreground window has changed, {x.Reason}, new value: {x.WindowHandle}"))
            .AddTo(Anchors);

        Disposable.Create(() => Log.Debug(() => $"[DISPOSED] ForegroundWindow Changed {ForegroundWindow}"))
            .AddTo(Anchors);
    }

    /// <summary>
    /// Handle to the currently active window.
    /// </summary>
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Equals also matches two nulls; an equal handle from the provider returns here, so
            // repeated focus events within one window raise no extra notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
