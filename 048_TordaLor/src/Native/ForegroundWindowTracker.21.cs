/*
 * Keeps the current foreground window handle as a read-only reactive property that raises a change
 * notification whenever a different handle is assigned.
 */
using System;
using System.Runtime.CompilerServices;
using TordaLor.Scaffolding;
using PInvoke;
using ReactiveUI;
using Unity;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan Debounce = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // Static object.Equals treats two nulls as equal and otherwise uses the handle's
                // own Equals, so an equal handle raises nothing.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }
                
                foregroundWindow = value;
                // Raised after the field is stored, so handlers reading ForegroundWindow see the
                // new handle.
                RaisePropertyChanged();
            }
        }
    }
}
