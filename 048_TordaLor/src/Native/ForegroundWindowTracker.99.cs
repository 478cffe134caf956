/*
 * Holds the current foreground window handle as an observable property that notifies listeners
 * only when the value actually changes.
 */
using System;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Interop;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250.0);
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get
        {
            return foregroundWindow;
        }
        private set
        {
            // Static object.Equals handles null on either side, so assigning an equal handle
            // raises no notification.
            if (!Equals(foregroundWindow, value))
            {
                foregroundWindow = value;
                // Raised after the field is assigned, so handlers reading ForegroundWindow see the
                // new handle.
                RaisePropertyChanged("ForegroundWindow");
            }
        }
    }
}
