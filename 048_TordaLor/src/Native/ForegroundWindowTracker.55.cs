/*
 * Holds the current foreground window handle and raises a change notification only when a
 * different handle is assigned.
 */
using System;
using System.Reactive;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);
    
    private IWindowHandle _windowHandle;

    public IWindowHandle ForegroundWindow
    {
        get
        {
            return _windowHandle;
        }
        private set
        {
            // The static object.Equals treats two nulls or equal handles as unchanged, so repeated
            // assignments of the same window send no notification.
            if (Equals(_windowHandle, value))
            {
                return;
            }

            _windowHandle = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
