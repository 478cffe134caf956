/*
 * Holds the current foreground window handle as a change-notifying property that only this class
 * can set.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan FallbackCheckInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Raises a change notification only when the new handle differs from the stored one.
        private set => RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
