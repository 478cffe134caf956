/*
 * Holds one process-wide sleep provider behind a lazily created singleton. It starts with a
 * SleepProvider, and SetProvider replaces it after logging the switch, so callers reading Provider
 * get whichever provider was set last.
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
        [UsedImplicitly] private static readonly Lazy<SleepController> InstanceRef = new(() => new SleepController());

        private SleepController()
        {
            Provider = new SleepProvider();
        }
            
        public static SleepController Instance => InstanceRef.Value;
        
        public ISleepProvider Provider { get; private set; }

        /// <summary>
        /// Null is rejected before anything is logged or assigned, so Provider never becomes null.
        /// </summary>
        public void SetProvider(ISleepProvider sleepProvider)
        {
            if (sleepProvider == null)
            {
                throw new ArgumentNullException(nameof(sleepProvider));
            }
            
            Log.Info($"Switching sleep provider from <{Provider}> to <{sleepProvider}>");
            Provider = sleepProvider;
        }
    }
}
