/*
 * Holds the current foreground window handle as an observable property, raising a property-changed
 * notification only when a different handle is stored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding; namespace TordaLor.Native
{
    internal   sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;
        public IWindowHandle ForegroundWindow
        {
            get
            {
                return foregroundWindow;
            }
            private set
            {
                // Equal handles, including null set over null, return early, so subscribers see no
                // duplicate notifications.
                if (Equals(foregroundWindow, value))
                {
                    return;
                }
                
                // The field is assigned before notifying, so handlers reading ForegroundWindow get
                // the new handle.
                foregroundWindow = value;
                RaisePropertyChanged();
            }
        }
    }
}
