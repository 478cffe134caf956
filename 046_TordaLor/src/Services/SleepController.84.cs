/*
 * Holds the process-wide ISleepProvider in a lazily created singleton that starts with a
 * SleepProvider and lets callers swap in another one.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
        /// <summary>
        /// The default Lazy mode is thread-safe, so concurrent first access still creates one
        /// instance.
        /// </summary>
        private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());
        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new SleepProvider();
        }

        public static SleepController Instance => InstanceSupplier.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider provider)
        {
            if (provider == null)
            {
                // Rejecting null keeps Provider non-null, because the constructor also sets a
                // non-null value.
                throw new ArgumentNullException(nameof(provider));
            }
            Log.Info($"Switching sleep provider: {Provider} -> {provider}");
            // The swap is not locked, so concurrent readers see either the old provider or the new
            // one.
            Provider = provider;
        }
    }
}
