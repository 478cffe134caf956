/*
 * Holds the current foreground window handle as an observable property, and notifies listeners
 * through RaisePropertyChanged only when a newly assigned handle differs from the stored one.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

///  <inheritdoc cref="IDisposableReactiveObject" />
/// <inheritdoc cref="IForegroundWindowTracker" />
internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;
    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);

    /// <inheritdoc />
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals treats two nulls as equal and compares a null with a handle safely, so
            // assigning an equal handle raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }      
    }
}
