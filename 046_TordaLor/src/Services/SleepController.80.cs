/*
 * Holds the process-wide sleep provider behind a lazily created singleton: the private constructor
 * installs a DefaultSleepProvider, and SetProvider replaces it after logging the old and new
 * provider.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;
using System.Threading.Channels;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
        private static readonly Lazy<SleepController> InstanceValue = new(() => new SleepController());

        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new DefaultSleepProvider();
        }

        public static SleepController Instance => InstanceValue.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        /// <summary>
        /// A null provider is rejected with ArgumentNullException, so Provider is never null after
        /// construction; the swap takes effect for whoever reads Provider next.
        /// </summary>
        public void SetProvider(ISleepProvider newProvider)
        {
            if (newProvider == null)
            {
                throw new ArgumentNullException(nameof(newProvider));
            }

            Log.Info($"Swapping sleep provider '{Provider}' => '{newProvider}'");
            Provider = newProvider;
        }
    }
}
