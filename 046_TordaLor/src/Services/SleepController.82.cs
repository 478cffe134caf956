/*
 * Holds one process-wide SleepController, created lazily on the first read of Instance, which
 * exposes the current ISleepProvider; it starts with a SleepProvider, and SetProvider can replace
 * it.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
        
        private static readonly Lazy<SleepController> Lazy = new(() => new SleepController());
        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new SleepProvider();
        }

        public static SleepController Instance => Lazy.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        /// <summary>
        /// Swaps the provider returned to later readers of Provider and logs the old and new ones;
        /// a null argument throws and keeps the current provider.
        /// </summary>
        public void SetProvider(ISleepProvider sleepProvider)
        {
            if (sleepProvider == null)
            {
                throw new ArgumentNullException(nameof(sleepProvider));
            }
                
            Log.Info($"Overriding sleep provider: {Provider} => {sleepProvider}");
            Provider = sleepProvider;
        }
    }
}
