/*
 * Exposes the current foreground window handle as a property that only this class can set, and
 * raises a change notification only when the handle actually changes.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RefreshTimeout = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;
        
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Equals handles null on either side, so setting the same handle twice raises no
            // notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            // Raised after the field is assigned, so listeners read the new handle.
            RaisePropertyChanged();
        }
    }
}
