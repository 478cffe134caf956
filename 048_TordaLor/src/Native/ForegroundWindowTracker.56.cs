/*
 * Holds the current foreground window handle as a reactive property that notifies subscribers only
 * when the stored handle really changes.
 */
using System;
using TordaLor.Scaffolding;
using TordaLor.Services;
using PInvoke;
using TordaLor.Logging;
using ReactiveUI;
using Unity;
namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
#nullable enable
    {
        private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250.0);
        private IWindowHandle foregroundWindow;
        public IWindowHandle ForegroundWindow
        {
            get
            {
                return foregroundWindow;
            }
            private set
            {
                // The two-argument Equals is object.Equals, so two nulls count as equal and raise
                // nothing; otherwise the handle's own Equals decides.
                if (!Equals(foregroundWindow, value))
                {
                    foregroundWindow = value;
                    this.RaisePropertyChanged(nameof(ForegroundWindow));
                }
            }
        }
    }
}
