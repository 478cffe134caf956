/*
 * Holds a process-wide singleton, created on first use, that exposes the current sleep provider;
 * it starts with DefaultSleepProvider and can be replaced through SetProvider.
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
        /// Lazy defers construction until Instance is first read.
        /// </summary>
        private static readonly Lazy<SleepController> SharedInstance = new(() => new SleepController());
        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new DefaultSleepProvider();
        }

        public static SleepController Instance => SharedInstance.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        /// <summary>
        /// Rejecting null keeps Provider non-null at all times, since the constructor sets it and
        /// the setter is private; the old and new providers are logged before the swap.
        /// </summary>
        public void SetProvider(ISleepProvider sleepProvider)
        {
            if (sleepProvider == null)
            {
                throw new ArgumentNullException(nameof(sleepProvider));
            }

            Log.Info($"Changing sleep provider from {Provider} to {sleepProvider}");
            Provider = sleepProvider;
        }
    }
}
