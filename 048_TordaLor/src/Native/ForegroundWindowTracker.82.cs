/*
 * Holds the current foreground window handle and defines a 250-millisecond polling interval.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Only this class can update the handle, and assigning an equal value raises no change
        // notification.
        private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
        
    private static readonly TimeSpan ForegroundWindowPollingInterval = TimeSpan.FromMilliseconds(250);
}
