/*
 * Keeps the current foreground window handle, raises a change notification for it only when a
 * different value is assigned, and defines a fixed 250 ms detection timeout.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class NativeForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals treats two nulls as equal, so assigning null over null, or an
            // equal handle, returns early without a notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
    private static readonly TimeSpan ForegroundDetectionTimeout = TimeSpan.FromMilliseconds(250);
}
