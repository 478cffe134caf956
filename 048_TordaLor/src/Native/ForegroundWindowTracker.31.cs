/*
 * Exposes the current foreground window as a property whose private setter raises a change
 * notification only when the handle differs.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Common;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PropertyBinder;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker 
{
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Uses Equals, so reassigning an equal handle, or null over null, raises nothing.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
    
    private static readonly TimeSpan DefaultEventInterval = TimeSpan.FromMilliseconds(250);
}
