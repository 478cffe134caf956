/*
 * Holds one process-wide SleepController whose current ISleepProvider starts as a SleepProvider.
 * SetProvider can replace it at runtime, and the change is logged.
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
        /// Lazy with its default mode creates the instance once, on first access to Instance, even
        /// under concurrent access.
        /// </summary>
        private static readonly Lazy<SleepController> LazyInstance = new Lazy<SleepController>(() => new SleepController());

        private ISleepProvider provider;
        
        private SleepController()
        {
            Provider = new SleepProvider();
        }

        public static SleepController Instance => LazyInstance.Value;
        
        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider newSleepProvider)
        {
            // Rejecting null keeps Provider non-null for the singleton's lifetime.
            if (newSleepProvider == null)
            {
                throw new ArgumentNullException(nameof(newSleepProvider));
            }
            
            Log.Info($"Changing sleep provider {Provider} => {newSleepProvider}");
            Provider = newSleepProvider;
            return;
        }
    }
}
