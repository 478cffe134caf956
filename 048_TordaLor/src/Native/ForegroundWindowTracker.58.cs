/*
 * Keeps the current foreground window as an observable property, notifying listeners only when the
 * stored handle actually changes.
 */
using System;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250d);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get { return foregroundWindow; }
        private set
        {
            // Static object.Equals treats two nulls as equal and otherwise uses the handle's own
            // Equals, so assigning an equal handle again raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
