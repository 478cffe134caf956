/*
 * Holds the current foreground window handle and raises a property-change notification only when a
 * newly set handle differs from the stored one.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals treats two nulls as equal, so assigning null again raises no
            // notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
    /// <summary>
    /// Static, so every tracker instance shares this 250 ms interval.
    /// </summary>
    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);

}
