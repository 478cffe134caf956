/*
 * Exposes the current foreground window handle as a reactive property that only this class can
 * set, notifying observers when it changes.
 */
using System;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.StringResources;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private IWindowHandle foregroundWindow;
        
        private static readonly TimeSpan EventInterval = TimeSpan.FromMilliseconds(250);

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            // Assigning a handle equal to the stored one raises no notification.
            private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
        }
    }
}
