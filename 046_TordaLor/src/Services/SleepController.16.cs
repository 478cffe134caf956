/*
 * Holds a shared sleep provider behind a lazily created singleton. It starts with
 * DefaultSleepProvider and lets callers replace it through SetProvider, which logs each change.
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
        /// Lazy defers construction until Instance is first read, and in its default thread-safe
        /// mode it creates only one controller.
        /// </summary>
        private static readonly Lazy<SleepController> instance = new Lazy<SleepController>(() => new SleepController());

        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new DefaultSleepProvider();
        }

        public static SleepController Instance => instance.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }


        public void SetProvider(ISleepProvider newProvider)
        {
            // Rejecting null keeps Provider always set, because the constructor already assigns a
            // default.
            if (newProvider is null)
            {
                throw new ArgumentNullException(nameof(newProvider));
            }
            
            Log.Info($"Changing sleep provider: {Provider} => {newProvider}");
            Provider = newProvider;
        }
    }
}
