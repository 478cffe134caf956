/*
 * Holds a process-wide, lazily created singleton that exposes the current sleep provider, starting
 * with the default one. SetProvider swaps that provider after rejecting null and logging the old
 * and new values.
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
        /// With Lazy's default thread-safety mode, the instance is created once even under
        /// concurrent first access.
        /// </summary>
        private static readonly Lazy<SleepController> ControllerLazy = new(() => new());

        private ISleepProvider sleepProvider;

        private SleepController()
        {
            Provider = new SleepProviderDefault();
        }

        public static SleepController Instance => ControllerLazy.Value;

        public ISleepProvider Provider
        {
            get => sleepProvider;
            private set => sleepProvider = value;
        }

        public void SetProvider(ISleepProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }
            
            Log.Info($"Changing sleep provider: {Provider} => {provider}");

            Provider = provider;
        }
    }
}
