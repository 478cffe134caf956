using System;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed partial class ForegroundWindowTracker : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
    {
        private static readonly TimeSpan RecheckPeriod = TimeSpan.FromMilliseconds(250);

        private IWindowHandle foregroundWindow;

        public IWindowHandle ForegroundWindow
        {
            get => foregroundWindow;
            // RaiseAndSetIfChanged notifies subscribers only when the new handle differs from the
            // stored one, so repeated lookups of the same window stay silent.
            private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
        }
    }
}
