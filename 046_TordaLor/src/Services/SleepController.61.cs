/*
 * Holds one process-wide sleep provider, created lazily on first access to Instance and starting
 * as a SleepProvider; SetProvider replaces it and logs both the old and the new provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());

    public static SleepController Instance => LazyInstance.Value;

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider provider)
    {
        // Rejecting null here keeps Provider from ever becoming null.
        if (provider is null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Updating sleep state from {Provider} to {provider}");
        Provider = provider;
    }
}
