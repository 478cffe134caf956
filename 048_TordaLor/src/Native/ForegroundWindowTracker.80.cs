/*
 * Exposes the current foreground window handle as a read-only property, which only this class can
 * change.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.Services;
using Unity;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan DefaultUpdateRate = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Assigns through the base class's RaiseAndSetIfChanged helper rather than writing the
        // field directly, so that observers of ForegroundWindow can learn of a new handle.
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
