/*
 * Keeps one lazily created, process-wide ISleepProvider slot. It starts with SleepProvider, and
 * SetProvider replaces it.
 */
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy gives thread-safe one-time construction on first access to Instance.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new(() => new SleepController());

    private ISleepProvider provider;
        
    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider is null)
        {
            // A null provider is rejected before logging, so the current provider stays in place.
            throw new ArgumentNullException(ResourceStrings.GetString(27956));
        }
            
        Log.Info($"Replacing {Provider} with {provider}");
        Provider = provider;
    }
}
