/*
 * Keeps a ForegroundWindow property current from two sources: change notifications from the
 * active-window tracker, and a poll of the OS foreground window that runs at once and then every
 * 250 ms. Both sources map raw handles through the handle provider and write the same property,
 * which raises a change notice only when the value differs. Both subscriptions are added to
 * Anchors.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using TordaLor.Native.Services;
using TordaLor.Scaffolding;
using TordaLor.Services;
using TordaLor.WinApi;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// Poll period; Observable.Return supplies the first poll immediately, so the timer's first
    /// tick comes only after 250 ms.
    /// </summary>
    private static readonly TimeSpan WatchInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle? foregroundWindow;

    public IWindowHandle? ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Repeated reports of the same window from either source raise no property-change
            // notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }

    public ForegroundWindowTracker(IActiveWindowTracker activeWindowTracker, IWindowHandleProvider windowHandleProvider)
    {
        Log.Instance.Debug($"[{nameof(ForegroundWindowTracker)}] Initializing...");

        activeWindowTracker.WhenActiveWindowChanged
            .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
            .Subscribe(x => { ForegroundWindow = x.WindowHandle; })
            .AddTo(Anchors);

        Observable.Return(Unit.Default)
            .Concat(Observable.Timer(WatchInterval, WatchInterval).Select(_ => Unit.Default))
            .Select(x => new { Reason = "active window watcher", ForegroundWindow = UnsafeNative.GetForegroundWindow() })
            .Subscribe(x =>
            {
                ForegroundWindow = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow);
            })
            .AddTo(Anchors);
    }
}
