/*
 * Keeps the current foreground window handle and raises a property-changed notification only when
 * the stored handle actually changes.
 */
namespace TordaLor.Native;

using PInvoke;
using Scaffolding;
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PropertyBinder;
using User32 = PInvoke.User32;


internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals uses the handle's own equality, so assigning an equal handle
            // raises nothing, while the first non-null value after the initial null always
            // notifies.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }

    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);
}
