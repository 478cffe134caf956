/*
 * Holds the current foreground window handle as an observable property that notifies listeners
 * only when the handle actually changes.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using PInvoke;
using TordaLor.Scaffolding;
using Guid = System.Guid;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ThrottlePeriod = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals treats two nulls as equal and otherwise defers to the handle's own
            // equality, so assigning an equivalent handle raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
