/*
 * Holds one lazily created, process-wide instance whose sleep provider starts as a new
 * SleepProvider. Callers can replace it at run time, and the swap is logged.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    private static readonly Lazy<SleepController> instanceHolder = new Lazy<SleepController>(() => new SleepController());

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => instanceHolder.Value;

    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            // Rejecting null keeps Provider non-null for every reader.
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Replacing sleep provider {Provider} -> {provider}");
        Provider = provider;
    }
}
