/*
 * Gives one process-wide SleepController whose sleep provider starts as DefaultSleepProvider and
 * can be swapped. SetProvider rejects null and logs the old and new provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;
namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof (SleepController).PrepareLogger();
        /// <summary>
        /// Lazy's default mode builds the instance once, even when several threads read Instance at
        /// the same time.
        /// </summary>
        private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());
        private ISleepProvider provider;

        private SleepController()
        {
            Provider = new DefaultSleepProvider();
        }

        public static SleepController Instance => InstanceSupplier.Value;

        public ISleepProvider Provider { get => provider; 
            private set => provider = value;
        }

        public void SetProvider(ISleepProvider value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            Log.Info($"Changing from ({Provider}) to ({value})");
            Provider = value;
        }
    }
}
