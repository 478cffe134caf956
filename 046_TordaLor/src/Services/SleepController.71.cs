/*
 * Holds a process-wide sleep provider that starts as a SleepProvider and can be replaced at
 * runtime through SetProvider, which logs each swap.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using System.Collections.Concurrent;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services
{
     internal sealed class SleepController : ISleepController
    {
        private ISleepProvider _provider;
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode builds the single instance once, on
        /// first access to Instance.
        /// </summary>
        private static readonly Lazy<SleepController> Lazy = new(() => new SleepController());

        private SleepController()
        {
            Provider = new SleepProvider();
        }

        public static SleepController Instance => Lazy.Value;

        public ISleepProvider Provider
        {
            get => _provider;
            private set => _provider = value;
        }

        public void SetProvider(ISleepProvider provider)
        {
            if (provider == null)
            {
                // A null provider is rejected before logging, so Provider never becomes null
                // through this method.
                throw new ArgumentNullException(nameof(provider));
            }

            Log.Info($"Changing current provider - {Provider} to {provider}");
            Provider = provider;
        }
    }
}
