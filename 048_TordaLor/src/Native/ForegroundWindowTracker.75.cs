/*
 * Holds the current foreground window handle, which only this class can set, and raises a
 * property-change notification only when a different handle is assigned.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker, System.ComponentModel.INotifyPropertyChanged
    {
        private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Static object.Equals treats two nulls as equal and otherwise uses the handle's
                // own Equals, so assigning an equal handle raises no notification.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }
                foregroundWindow = value;
                RaisePropertyChanged(nameof(ForegroundWindow));
            }
        }
    }
}
