/*
 * Holds one process-wide sleep provider behind a lazily created singleton. It starts with the
 * low-resolution provider and lets callers swap it at runtime, logging each change.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    private static readonly Lazy<SleepController> innerInstance = new(() => new SleepController());
    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new LowResolutionSleepProvider();
    }

    public static SleepController Instance => innerInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider targetProvider)
    {
        // A null provider is rejected before logging, so Provider is never null after
        // construction.
        if (targetProvider == null)
        {
            throw new ArgumentNullException(nameof(targetProvider));
        }
        
        Log.Info($"Changing {Provider}, requested switch to {targetProvider}");
        
        Provider = targetProvider;
    }
}
