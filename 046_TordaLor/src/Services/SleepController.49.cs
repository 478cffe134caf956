/*
 * Holds a process-wide, lazily created ISleepProvider that defaults to SleepProvider and can be
 * replaced at runtime through SetProvider, which rejects null and logs the old and new providers.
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
        /// The default Lazy&lt;T&gt; mode is thread-safe, so only one instance is ever built.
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

        public void SetProvider(ISleepProvider newProvider)
        {
            // Rejecting null keeps Provider non-null after construction.
            if (newProvider == null)
            {
                throw new ArgumentNullException(nameof (newProvider));
            }

            IFluentLog log = Log;
            string message = $"Changing timer provider, old provider: {Provider}, new provider: {newProvider}";
            log.Info(message);
            Provider = newProvider;
        }
    }
}
