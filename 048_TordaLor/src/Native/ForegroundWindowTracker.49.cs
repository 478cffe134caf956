/*
 * Holds the current foreground window handle as a reactive property, raising a change notification
 * only when a different handle is assigned.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using TordaLor.WinApi;
using PInvoke;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // An equal handle leaves the field unchanged and raises no notification.
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
