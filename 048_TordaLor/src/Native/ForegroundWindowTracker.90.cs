/*
 * Holds the current foreground window handle as a property that raises a change notification only
 * when a different handle is assigned.
 */
using System;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;
using Unity.Attributes;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // Assigning a handle that Equals the current one returns early, so subscribers get no
            // notification when the same window is set again.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }

    private static readonly TimeSpan ThrottlePeriod = TimeSpan.FromMilliseconds(250);
}
