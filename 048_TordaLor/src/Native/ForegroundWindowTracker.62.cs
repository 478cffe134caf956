/*
 * Holds the current foreground window handle and notifies property-change subscribers only when a
 * different handle is assigned.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan SchedulerDelay = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals treats two nulls as equal and otherwise uses the handle's own
            // equality, so reassigning an equal handle raises nothing.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            // Raised after the field is stored, so handlers reading ForegroundWindow see the new
            // handle.
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
