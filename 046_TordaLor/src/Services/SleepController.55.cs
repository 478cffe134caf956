/*
 * Keeps one lazily created process-wide ISleepProvider holder. It starts with a SleepProvider, and
 * SetProvider replaces it, rejecting null and logging the old and new provider.
 */
using System;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
        /// <summary>
        /// Lazy with only a factory uses thread-safe creation, so concurrent first reads still
        /// build a single instance.
        /// </summary>
        private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());

        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new SleepProvider();
        }

        [Pure]
        public static SleepController Instance => LazyInstance.Value;

        public ISleepProvider Provider
        {
            get => provider;
            // The setter is private, so SetProvider, with its null check, is the only outside way
            // to replace the provider.
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            Log.Info($"Config change detected, changing {Provider} to {value}");
            Provider = value;
        }
    }
}
