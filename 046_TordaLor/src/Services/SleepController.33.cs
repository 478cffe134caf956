/*
 * Holds the process-wide sleep provider as a lazily created singleton, starting with a
 * DefaultSleepProvider and letting callers swap it, with each replacement logged.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            // Null is rejected so Provider never becomes null.
            throw new ArgumentNullException(nameof(provider));
        }
        
        Log.Info($"Replacing sleep provider {Provider} to {provider}");
        Provider = provider;
    }

    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());
}
