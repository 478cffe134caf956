/*
 * Holds the current foreground window handle and notifies property-changed subscribers only when
 * an assignment actually replaces it with a different value.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan FallBackTimeout = TimeSpan.FromMilliseconds(250);
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // The static Equals accepts null on either side, so assigning the same handle, or null
            // over null, returns early without raising a notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }
                
            foregroundWindow = value;
            RaisePropertyChanged();
        }
    }
}
