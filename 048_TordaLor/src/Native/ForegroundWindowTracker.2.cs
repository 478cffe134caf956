/*
 * Exposes the current foreground window handle as a read-only property whose value only this class
 * assigns, passing it through RaiseAndSetIfChanged.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Common;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using static System.Reactive.Linq.Observable;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan Delay = TimeSpan.FromMilliseconds(250);
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Assignment goes through RaiseAndSetIfChanged rather than writing the field directly, so
        // any change handling lives in that one call.
        private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
