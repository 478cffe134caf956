/*
 * Holds one process-wide controller for the current ISleepProvider, starting with
 * DefaultSleepProvider and swapped through SetProvider, which rejects null and logs the old and
 * new providers.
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
        /// Lazy&lt;T&gt;'s default mode is thread-safe, so concurrent first reads of Instance build
        /// one controller.
        /// </summary>
        private static readonly Lazy<SleepController> AssemblyProvider = new Lazy<SleepController>(() => new SleepController());

        private SleepController()
        {
            Provider = new DefaultSleepProvider();
        }

        public static SleepController Instance => AssemblyProvider.Value;

        public ISleepProvider Provider { get; private set; }

        public void SetProvider(ISleepProvider value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            Log.Info($"Updating sleep provider, current: {Provider}, new: {value}");
            Provider = value;
        }
    }
}
