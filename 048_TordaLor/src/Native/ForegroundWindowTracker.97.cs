/*
 * Holds the current foreground window handle as an observable property; only this class can set
 * it, and a change notification is raised only when the new handle differs from the stored one.
 */
using System;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding;

using Prism.Ioc;
using Prism.Logging;
using Serilog;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan FallbackQueryInterval = TimeSpan.FromMilliseconds(250);
    private IWindowHandle? foregroundWindow;

    public IWindowHandle? ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals accepts null on either side, so setting null over null, or an equal
            // handle, raises nothing.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            // Stored before notifying, so handlers reading ForegroundWindow see the new handle.
            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
