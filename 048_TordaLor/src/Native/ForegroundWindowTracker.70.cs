/*
 * Holds the current foreground window handle as a property that other code can read, while only
 * this class can change it through a private setter.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;
using Unity;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RaceConditionSuppressionTimeout = TimeSpan.FromMilliseconds(250);

    /// <summary>
    /// Backing field for ForegroundWindow; it stays null until the private setter first assigns it.
    /// </summary>
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
