/*
 * Holds the current foreground window handle and raises a change notification only when a
 * different handle is assigned from inside the class.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker, INotifyPropertyChanged
{
    private static readonly TimeSpan TimeoutStep = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals accepts null on either side, so setting an equal handle or null
            // twice raises no notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
