/*
 * Holds the process-wide sleep provider behind a lazily created singleton. It starts with
 * ThreadSleepProvider and can be swapped at runtime, and each swap is logged.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy&lt;T&gt; defaults to thread-safe creation, so concurrent first reads of Instance share
    /// one object.
    /// </summary>
    private static readonly Lazy<SleepController> Lazy = new(() => new SleepController());

    private ISleepProvider provider;
        
    private SleepController()
    {
        Provider = new ThreadSleepProvider();
    }

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }
        
    public static SleepController Instance => Lazy.Value;
        
    public void SetProvider(ISleepProvider sleepProvider)
    {
        // A null provider is rejected, so Provider is never null after construction.
        if (sleepProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }
            
        Log.Info($"Old provider: {Provider}, new provider: {sleepProvider}");
        Provider = sleepProvider;
    }
}
