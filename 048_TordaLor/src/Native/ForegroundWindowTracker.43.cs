/*
 * Holds the current foreground window handle and raises a property-change notification only when a
 * different handle is stored.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Prism.Mvvm;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker, INotifyPropertyChanged
{
    private static readonly TimeSpan UpdateThrottleTimespan = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static object.Equals treats two nulls as equal, so repeating the same handle returns
            // early without any notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
