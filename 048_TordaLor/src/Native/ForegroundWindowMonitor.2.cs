/*
 * Keeps the current foreground window handle as a property that only this class can set, and
 * notifies listeners only when a different handle is assigned.
 */
using TordaLor.Modularity;
using DynamicData;
using TordaLor.Scaffolding;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Logging;

namespace TordaLor.Native;

internal sealed class ForegroundWindowMonitor : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ForegroundSwitchThrottle = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static object.Equals treats two nulls as equal, so assigning the same handle or
            // null again returns early without raising a change notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
