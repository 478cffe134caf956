/*
 * Holds the current foreground window handle as a reactive property and notifies subscribers only
 * when the stored handle changes.
 */
using System;
using System.Collections.Concurrent;
using PInvoke;
using TordaLor.Native.Native;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.Primitive;
using ReactiveUI;
using Unity;

namespace TordaLor.Native;

internal sealed class NativeForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RecheckInterval = TimeSpan.FromMilliseconds(250.0);
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals handles nulls, so null-to-null is no change, while null-to-handle
            // is; reassigning an equal handle raises nothing.
            if (!Equals(foregroundWindow, value))
            {
                foregroundWindow = value;
                this.RaisePropertyChanged("ForegroundWindow");
            }
        }
    }
}
