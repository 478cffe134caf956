/*
 * Exposes the current foreground window handle as an observable property, raising a change
 * notification only when the private setter receives a different handle.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData.Kernel;
using PInvoke;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250.0);

    private IWindowHandle? foregroundWindow;

    public IWindowHandle? ForegroundWindow
    {
        get { return foregroundWindow; }
        private set
        {
            // Uses static object.Equals, so an equal handle or null over null is ignored and
            // raises no notification.
            if (Equals(foregroundWindow, value)) return;
            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
