/*
 * Holds one process-wide sleep provider, which starts as a DefaultSleepProvider and can be swapped
 * later.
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
        /// Lazy defaults to thread-safe initialization, so concurrent first reads of Instance share
        /// one object.
        /// </summary>
        private static readonly Lazy<SleepController> InstanceFactory = new(() => new SleepController());

        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new DefaultSleepProvider();
        }

        public static SleepController Instance => InstanceFactory.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        /// <summary>
        /// Null is rejected before logging, so Provider never becomes null, and the log records
        /// both the old and the new provider.
        /// </summary>
        public void SetProvider(ISleepProvider newProvider)
        {
            if (newProvider == null)
            {
                throw new ArgumentNullException(nameof(newProvider));
            }
            Log.Info($"Changing sleep provider\nPrev: {Provider}\nNext: {newProvider}");
            Provider = newProvider;
        }
    }
}
