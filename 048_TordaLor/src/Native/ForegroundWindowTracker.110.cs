/*
 * Exposes the current foreground window handle as a property that notifies subscribers when the
 * stored handle changes.
 */
using System;
using TordaLor.Scaffolding;
using PInvoke;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan BounceTimeout = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Notifies only when the new handle differs from the stored one, and only this class can
        // assign it.
        private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
