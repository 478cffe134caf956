/*
 * Holds one process-wide sleep controller, created lazily on the first read of Instance, that owns
 * the active ISleepProvider. It starts with a SleepProvider, and SetProvider swaps it after
 * logging the old and new values.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class DefaultSleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(DefaultSleepController).PrepareLogger();
        private static readonly Lazy<DefaultSleepController> InstanceSupplier = new(() => new DefaultSleepController());

        private ISleepProvider provider;

        private DefaultSleepController()
        {
            Provider = new SleepProvider();
        }

        public static DefaultSleepController Instance => InstanceSupplier.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider value)
        {
            // Null is rejected before logging, so Provider is never set to null.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            Log.Info($"Changing sleep provider: {Provider} -> {value}");
            Provider = value;
        }
    }
}
