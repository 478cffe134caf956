/*
 * Exposes the foreground window as a ReactiveUI property that subscribers can observe for changes,
 * and only the class itself can assign it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using PInvoke;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native
{
    internal sealed class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan MaxForegroundWindowProbingInterval = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            // Assigning a handle equal to the current one raises no change notification.
            private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
        }
    }
}
