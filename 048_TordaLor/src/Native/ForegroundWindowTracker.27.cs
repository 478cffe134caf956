/*
 * Holds the current foreground window handle and raises a property-change notification only when a
 * different handle is stored.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RecheckInterval = TimeSpan.FromMilliseconds(250);
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static object.Equals accepts null on either side, so setting or clearing the handle
            // never throws here, and storing an equal handle raises nothing.
            if (Equals(foregroundWindow, value))
                return;
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
