/*
 * Holds one process-wide SleepController. Its sleep provider starts as a SleepProvider and can be
 * swapped at run time through SetProvider, which logs each change.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even if several threads read
        /// Instance together.
        /// </summary>
        private static readonly Lazy<SleepController> InstanceHolder = new(() => new SleepController());
        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new SleepProvider();
        }

        public static SleepController Instance => InstanceHolder.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider newProvider)
        {
            // A null provider is refused before logging, so Provider is never left null.
            if (newProvider == null)
            {
                throw new ArgumentNullException(nameof(newProvider));
            }

            Log.Info($"Changing sleep provider from {Provider} to {newProvider}");
            Provider = newProvider;
        }
    }
}
