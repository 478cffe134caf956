/*
 * Holds the foreground window handle as a reactive property that raises a change notification only
 * when a different handle is assigned.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Native.Utils;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RetriggerTimeout = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;
    /// <summary>
    /// Active window for the foreground process
    /// </summary>
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static object.Equals treats two nulls as equal, so assigning an equal handle
            // notifies nobody.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            // Stored before raising, so subscribers read the new handle.
            foregroundWindow = value;
            this.RaisePropertyChanged();
        }
    }
}
