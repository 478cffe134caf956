/*
 * Holds the current foreground window handle as an observable property and raises a change
 * notification only when a new value differs from the stored one.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Interop;
using System.Windows.Threading;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan SlowPollingRate = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Static object.Equals treats two nulls as equal and otherwise defers to the handle's
            // Equals, so setting an identical value raises nothing.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            // Stored before notifying so handlers reading ForegroundWindow see the new handle.
            foregroundWindow = value;
            RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }
}
