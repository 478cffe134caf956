/*
 * Holds the current foreground window handle and notifies subscribers through a property-changed
 * event whenever the class assigns a different handle.
 */
using System;
using System.Reactive.Disposables;
using PInvoke;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals treats two nulls as equal, so assigning null when the handle is
            // already null raises no event.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }

    private static readonly TimeSpan RefreshPeriod = TimeSpan.FromMilliseconds(250);
}
