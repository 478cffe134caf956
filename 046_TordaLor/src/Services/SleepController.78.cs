/*
 * Keeps one process-wide, lazily created holder for the sleep provider. The holder starts with a
 * default provider and lets callers swap it, logging the old and new provider on each swap.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    private static readonly Lazy<SleepController> InstanceSupplier = new(() => new SleepController());
    private ISleepProvider sleepProvider;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    public void SetProvider(ISleepProvider provider)
    {
        // Null is rejected before logging or assignment, so Provider is never null once
        // construction has finished.
        if (provider is null) throw new ArgumentNullException(StringTable.GetString(1809));
        Log.Info($"{StringTable.GetString(1752)}{Provider}{StringTable.GetString(3754)}{provider}");
        Provider = provider;
    }
}
