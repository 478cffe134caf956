/*
 * Keeps one process-wide sleep provider behind a lazily built singleton. The private constructor
 * installs a SleepProvider, and SetProvider swaps it after rejecting null and logging the old and
 * new values.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class DefaultSleepController : ISleepController
    {
        private ISleepProvider provider;

        private static readonly IFluentLog Log = typeof(DefaultSleepController).PrepareLogger();
        /// <summary>
        /// Lazy&lt;T&gt; builds the instance on first access to Instance and hands every caller
        /// that same object.
        /// </summary>
        private static readonly Lazy<DefaultSleepController> LazyInstance = new Lazy<DefaultSleepController>(() => new DefaultSleepController());

        private DefaultSleepController()
        {
            Provider = new SleepProvider();
        }

        public static DefaultSleepController Instance => LazyInstance.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider value)
        {
            // Null is rejected before logging, so the current provider stays in place.
            if (value is null) {throw new ArgumentNullException(nameof (value));}
            Log.Info($"Sleep provider has been changed: {Provider} => {value}");
            Provider = value;
        }
    }
}
