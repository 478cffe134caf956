/*
 * Holds one process-wide sleep provider behind a lazily created singleton. It starts with
 * DefaultSleepProvider, and SetProvider swaps it at runtime and logs the old and new provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
        private ISleepProvider provider;
        private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());

        private SleepController()
        {
            Provider = new DefaultSleepProvider();
        }

        public static SleepController Instance => LazyInstance.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            // Logged before the assignment so the message shows the previous provider next to its
            // replacement.
            Log.Info($"{Provider} -> {provider}");
            Provider = provider;
        }
    }
}
