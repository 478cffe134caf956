/*
 * Holds the current foreground window handle and raises a change notification only when a
 * different handle is stored.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.Services;
using TordaLor.Logging;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ThrottleInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get { return foregroundWindow; }
        private set
        {
            // Static object.Equals treats two nulls as equal, so clearing an already empty value
            // raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            // Raised after the field is assigned, so listeners reading ForegroundWindow see the
            // new handle.
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
