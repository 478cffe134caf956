/*
 * Exposes the current foreground window as a property that notifies observers only when a
 * different handle is stored.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.Native;
using TordaLor.Native.Internal;
using TordaLor.Logging;
using TordaLor.Prism;
using ReactiveUI;
using Unity;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ChangeThrottling = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // The setter is private, so only this class can change the value, and observers see one
        // notification per actual change.
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
