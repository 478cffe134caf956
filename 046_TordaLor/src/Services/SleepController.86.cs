/*
 * Holds the process-wide ISleepProvider behind a lazily created singleton, starting with a
 * SleepProvider and letting callers swap it through SetProvider, which logs the old and new
 * provider before replacing it.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
        /// read Instance at the same time.
        /// </summary>
        private static readonly Lazy<SleepController> LazyInstance = new Lazy<SleepController>(() => new SleepController());

        private ISleepProvider provider;

        private SleepController()
        {
            this.Provider = new SleepProvider();
        }

        public static SleepController Instance
        {
            get
            {
                return SleepController.LazyInstance.Value;
            }
        }

        public ISleepProvider Provider
        {
            get
            {
                return this.provider;
            }
            private set
            {
                this.provider = value;
            }
        }

        public void SetProvider(ISleepProvider sleepProvider)
        {
            // Rejecting null here keeps Provider non-null after construction, since the setter is
            // private.
            if (sleepProvider == null)
            {
                throw new ArgumentNullException(StringLookup.GetString(34204));
            }

            SleepController.Log.Info($"{StringLookup.GetString(34222)}{this.Provider}{StringLookup.GetString(34255)}{sleepProvider}");
            this.Provider = sleepProvider;
        }
    }
}
