/*
 * Keeps the current foreground window handle in a property that only this class can set, and
 * raises a change notification only when a different handle is assigned.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan AlwaysOnTopChangeThrottle = 250.Milliseconds();

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get { return foregroundWindow; }
        private set
        {
            // Static Equals treats two nulls as equal, so reassigning the same handle or null
            // returns without notifying.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
