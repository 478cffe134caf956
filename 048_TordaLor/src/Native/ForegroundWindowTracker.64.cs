/*
 * Holds the current foreground window handle as a reactive property that only this class can set.
 */
using System;
using System.Reactive.Linq;
using Microsoft.Extensions.DependencyInjection;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan DebouncePeriod = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Raises change notification only when the new handle differs from the stored one, so
        // assigning an equal handle again raises nothing.
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
