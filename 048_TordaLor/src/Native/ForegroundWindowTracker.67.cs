/*
 * Holds the current foreground window handle as a reactive property that subscribers can observe.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan PullChangesPeriod = TimeSpan.FromMilliseconds(250);
        
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Only this class assigns it; an equal handle raises no change notification.
        private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
