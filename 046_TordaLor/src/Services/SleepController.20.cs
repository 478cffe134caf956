/*
 * Holds one process-wide ISleepProvider behind a lazily created singleton. It starts with
 * DefaultSleepProvider, and SetProvider replaces it at runtime after rejecting null and logging
 * the old and new provider.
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
        /// Lazy&lt;T&gt; in its default mode is thread-safe, so concurrent first reads of Instance
        /// build only one controller.
        /// </summary>
        private static readonly Lazy<SleepController> LazyInstance = new(() => new());

        private ISleepProvider provider;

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

        public void SetProvider(ISleepProvider sleepProvider)
        {
            if (sleepProvider is null)
            {
                throw new ArgumentNullException(nameof(sleepProvider));
            }
            
            Log.Info($"Updating sleep provider {Provider} new provider {sleepProvider}");
            
            Provider = sleepProvider;
        }
    }
}
