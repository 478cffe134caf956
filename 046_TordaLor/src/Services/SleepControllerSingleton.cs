/*
 * Holds one process-wide sleep controller, built lazily on first access to Instance, whose
 * Provider starts as a SleepProvider and can be swapped at runtime through SetProvider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepControllerSingleton : ISleepController
{
    public static SleepControllerSingleton Instance => instance.Value;
    
    private static readonly IFluentLog Log = typeof(SleepControllerSingleton).PrepareLogger();

    private static readonly Lazy<SleepControllerSingleton> instance = new(() => new SleepControllerSingleton());

    private SleepControllerSingleton()
    {
        Provider = new SleepProvider();
    }

    public ISleepProvider Provider { get; private set; }

    /// <summary>
    /// Rejecting null keeps Provider from ever being null, and each replacement logs both the old
    /// and the new provider.
    /// </summary>
    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new ArgumentNullException(nameof(newProvider));
        }
        Log.Info($"Replacing provider {Provider} with {newProvider}");
            
        Provider = newProvider;
    }
}
