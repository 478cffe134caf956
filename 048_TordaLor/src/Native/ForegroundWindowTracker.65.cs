/*
 * Holds the current foreground window handle as a reactive property and raises a change
 * notification only when the private setter assigns a different handle.
 */
using System;
using System.Windows.Forms;
using DynamicData;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private IWindowHandle foregroundWindow;
        private static readonly TimeSpan ForegroundWindowDelay = TimeSpan.FromMilliseconds(250);

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            private set
            {
                // The static Equals treats two nulls as equal, so assigning null twice or the same
                // handle again raises no notification.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }

                foregroundWindow = value;
                RaisePropertyChanged();
            }
        }
    }
}
