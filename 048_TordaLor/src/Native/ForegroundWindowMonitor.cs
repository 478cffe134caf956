/*
 * Exposes the current foreground window handle as a property that only the class itself can set,
 * raising a change notification only when the new handle differs.
 */
using PInvoke;
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using WindowsHook;
using TordaLor.Scaffolding;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowMonitor : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan UntrackedTimerPeriod = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals counts two nulls as equal and otherwise uses the handle's own
            // equality, so assigning an equal handle sends no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
