/*
 * Holds the current foreground window handle and notifies property subscribers only when a
 * different handle is assigned; only this class can assign it.
 */
using System;
using System.Windows;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor.Native;
using static PInvoke.Gdi32;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle foregroundWindow;
    private static readonly TimeSpan NextCheckWindowTimeout = TimeSpan.FromMilliseconds(250);

    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals accepts nulls on either side, so clearing or setting from null
            // works; an equal handle returns early without raising a change.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
