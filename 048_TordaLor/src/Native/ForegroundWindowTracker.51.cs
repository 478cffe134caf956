/*
 * Exposes the current foreground window handle as a property and raises a property-change
 * notification only when a different handle is assigned.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker, INotifyPropertyChanged
{
    private static readonly TimeSpan RefreshInterval = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals treats two nulls as equal and otherwise uses the handle's own
            // equality, so reassigning an equal handle sends no notification.
            if (Equals(foregroundWindow, value))
                return;
            foregroundWindow = value;
            this.RaisePropertyChanged("ForegroundWindow");
        }
    }
}
