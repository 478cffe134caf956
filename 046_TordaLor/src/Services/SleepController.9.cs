/*
 * Holds a single process-wide choice of sleep provider, created lazily and starting with a
 * WaitHandleSleepProvider. SetProvider swaps it after a null check and logs the old and new
 * provider, and callers read the current one through Provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
        private static readonly Lazy<SleepController> LazyInstance = new Lazy<SleepController>(() => new SleepController());

        private ISleepProvider provider;
        
        private SleepController()
        {
            Provider = new WaitHandleSleepProvider();
        }

        public static SleepController Instance => LazyInstance.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider newProvider)
        {
            if (newProvider == null)
            {
                throw new ArgumentNullException(nameof(newProvider));
            }
            Log.Info($"Changing sleep provider {Provider} -> {newProvider}");
            // The provider is replaced without locking, so a caller that already read Provider
            // keeps using the old one.
            Provider = newProvider;
        }
    }
}
