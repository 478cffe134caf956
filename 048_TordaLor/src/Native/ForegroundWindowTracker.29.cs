/*
 * Exposes the current foreground window handle as a reactive property that notifies subscribers
 * only when a different handle is assigned.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            // Only this class can assign the handle; reassigning an equal value raises no change
            // notification.
            private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
        }

        private static readonly TimeSpan ForegroundWindowTimeout = TimeSpan.FromMilliseconds(250);
    }
}
