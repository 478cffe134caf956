/*
 * Exposes the current foreground window handle as a reactive property that only this class can
 * update.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan UnfocusPeriod = TimeSpan.FromMilliseconds(250);
        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            // Assigning the same handle again raises no change notification, so observers react
            // only when the foreground window actually changes.
            private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
        }
    }
}
