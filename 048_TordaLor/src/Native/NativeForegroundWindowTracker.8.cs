/*
 * Keeps the current foreground window handle and raises a ReactiveUI change notification only when
 * the private setter assigns a different value.
 */
using System;
using System.Reactive.Linq;
using DynamicData.Kernel;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class NativeForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private IWindowHandle? foregroundWindow;

    public IWindowHandle? ForegroundWindow
    {
        get => foregroundWindow;
        private set
        {
            // object.Equals treats two nulls as equal and otherwise uses the handle's own Equals,
            // so an unchanged value skips the notification.
            if (Equals(foregroundWindow, value))
            {
                return;
            }

            foregroundWindow = value;
            this.RaisePropertyChanged(nameof(ForegroundWindow));
        }
    }

    private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);
}
