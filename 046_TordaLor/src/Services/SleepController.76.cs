/*
 * Holds the process-wide sleep provider in a lazily created singleton, starting with
 * DefaultSleepProvider and letting callers swap in another implementation through SetProvider.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Channels;
using Microsoft.Extensions.Hosting;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe initialization, so concurrent first access to
        /// Instance creates a single controller.
        /// </summary>
        private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());

        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new DefaultSleepProvider();
        }

        public static SleepController Instance => InstanceSupplier.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider provider)
        {
            // Null is rejected, so Provider never becomes null after construction; each swap is
            // logged with both the old and the new provider.
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            Log.Info($"Sleep provider replaced {Provider} -> {provider}");
            Provider = provider;
        }
    }
}
