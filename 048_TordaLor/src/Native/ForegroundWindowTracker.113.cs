/*
 * Holds the current foreground window handle and raises a property-change notification whenever it
 * is replaced; only this class can assign it.
 */
using System;
using System.Reactive.Concurrency;
using DynamicData.Kernel;
using TordaLor.Scaffolding;
using PropertyBinder;
using PInvoke;
using System.Reactive.Linq;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;
    private static readonly TimeSpan ministrySecondsPastThreshold = TimeSpan.FromMilliseconds(250);

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Equals treats two nulls as equal, so an unchanged handle raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            
            // Assign before notifying so handlers reading ForegroundWindow see the new handle.
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
