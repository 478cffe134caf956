/*
 * Keeps ForegroundWindow set to the current foreground window. It reads the native foreground
 * handle once at subscription, then every 250 ms and on each WinEvent hook signal, skips handles
 * equal to the previous one, and maps new handles through the window handle provider.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Native.Interop.Models;
using TordaLor.Scaffolding;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// The foreground window is still sampled at this interval when no hook event arrives.
    /// </summary>
    private static readonly TimeSpan RefreshCheckInterval = TimeSpan.FromMilliseconds(250);
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }

    public ForegroundWindowTracker(
        ISourceOfSignal<WinEventHookData> winEventSource,
        IWindowHandleProvider windowHandleProvider)
    {
        var initialSource = Observable.Interval(RefreshCheckInterval)
            .Select(_ => new { Reason = "Manual refresh" })
            .Merge(
                winEventSource.SourceEvent
                    .Select(evt => new { Reason = $"{nameof(User32.WindowsEventHookType)}: {evt.EventId}" }));

        // The initial record comes first on subscribe, so the property is set before the first
        // timer tick.
        Observable.Return(new { Reason = "Initial state fetch" })
            .Select(x => Observable.Return(x).Concat(initialSource))
            .Switch()
            .Select(x => new { x.Reason, ForegroundWindow = UnsafeNative.GetForegroundWindow() })
            .DistinctUntilChanged(x => x.ForegroundWindow)
            .Select(x => new { WindowHandle = windowHandleProvider.GetByWindowHandle(x.ForegroundWindow), x.Reason })
            .Do(x =>
            {
                Log.Debug($"Foreground window changed - {x.WindowHandle} ({x.Reason})");
                ForegroundWindow = x.WindowHandle;
            })
            .Subscribe()
            .AddTo(Anchors);
    }
}
