/*
 * Holds a lazily created process-wide singleton that exposes the current sleep provider. It starts
 * with a SleepProvider instance, and SetProvider can replace it at runtime and logs the swap.
 */
using System;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode is thread-safe, so concurrent first access still
        /// creates one instance.
        /// </summary>
        private static readonly Lazy<SleepController> instance = new(() => new SleepController());

        private SleepController()
        {
            Provider = new SleepProvider();
        }

        public static SleepController Instance => instance.Value;

        public ISleepProvider Provider { get; private set; }

        public void SetProvider([NotNull] ISleepProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }
            
            Log.Info($"Overriding sleep provider: {Provider}, new: {provider}");
            Provider = provider;
        }
    }
}
