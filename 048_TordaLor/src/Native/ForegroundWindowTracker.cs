/*
 * Keeps the current foreground window handle, which only this class can set, and raises a
 * property-changed notification only when a different handle is assigned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RecheckPeriod = 250.Milliseconds();
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals treats two nulls as equal, so an unchanged or still-null handle raises
            // no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
