/*
 * Offers a single lazily created holder for the sleep provider in use, starting with a
 * SleepProvider and allowing it to be swapped at runtime.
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
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
        /// ask for it at the same time.
        /// </summary>
        private static readonly Lazy<SleepController> instance = new(() => new SleepController());

        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new SleepProvider();
        }

        public static SleepController Instance => instance.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider newProvider)
        {
            // A null provider is refused, so Provider is never null once the instance exists.
            if (newProvider == null)
            {
                throw new ArgumentNullException(nameof(newProvider));
            }

            // The old and new providers are both logged, so swaps can be traced.
            Log.Info($"Replacing sleep provider: {Provider} => {newProvider}");
            Provider = newProvider;
        }
    }
}
