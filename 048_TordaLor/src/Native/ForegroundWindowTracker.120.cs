/*
 * Exposes the current foreground window handle as an observable property, notifying subscribers
 * through RaisePropertyChanged only when a different handle is assigned.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Extensions.DependencyInjection;
using PInvoke;
using TordaLor.Native.Shell;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using User32 = PInvoke.User32;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan ThrottleTimeout = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static Equals handles null on either side, so assigning null twice, or an equal
            // handle, raises no change notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
