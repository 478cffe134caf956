/*
 * Holds the current foreground window handle as a reactive property that notifies subscribers only
 * when a different handle is assigned.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using DynamicData.Binding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    private static readonly TimeSpan WindowPlacementSettleTime = TimeSpan.FromMilliseconds(250);

    private IWindowHandle foregroundWindowBackingField;

    public IWindowHandle ForegroundWindow {
        get => foregroundWindowBackingField;
        private set {
            // The static Equals accepts null on either side, so repeated assignments of an equal
            // handle return here without a change notification.
            if (Equals(foregroundWindowBackingField, value))
            {
                return;
            }

            foregroundWindowBackingField = value;
            // Called after the store, so handlers reading ForegroundWindow see the new handle.
            RaisePropertyChanged();
        }
    }
}
