/*
 * Holds the current foreground window as a reactive property that raises change notifications only
 * when a different handle is stored.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using ReactiveUI;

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
            // Static Equals treats two nulls as equal, so repeated null or equal handles skip
            // notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
               
            foregroundWindow = value;
            // The caller member name makes this report "ForegroundWindow" as the changed property.
            this.RaisePropertyChanged();
        }
    }
}
