/*
 * Holds one process-wide, lazily created sleep provider. It starts as a ThreadSleepProvider and
 * can be replaced at runtime through SetProvider, which rejects null and logs the swap.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepControllerSingleton : ISleepController
{
    private readonly static IFluentLog Log = typeof(SleepControllerSingleton).PrepareLogger();

    /// <summary>
    /// The default Lazy mode is thread-safe, so only one instance is built even when first accessed
    /// concurrently.
    /// </summary>
    private readonly static Lazy<SleepControllerSingleton> LazyInstance = new(() => new SleepControllerSingleton());
    
    ISleepProvider provider;

    private SleepControllerSingleton()
    {
        Provider = new ThreadSleepProvider();
    }

    public static SleepControllerSingleton Instance => LazyInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }
        
        Log.Info($"Replacing sleep provider {Provider} with {provider}");
        Provider = provider;
    }
}
