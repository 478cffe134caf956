/*
 * Exposes one lazily created, process-wide controller that owns the current sleep provider. It
 * starts with a DefaultSleepProvider, and callers can replace it later; each replacement logs the
 * old and the new provider before the swap.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private ISleepProvider provider;
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy gives thread-safe first creation, so every caller of Instance shares the same
    /// controller and provider.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());
    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get
        {
            return provider;
        }
        private set
        {
            provider = value;
        }
    }

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        if (sleepProvider == null)
        {
            // A null provider is rejected before logging, so this method never leaves Provider
            // null.
            throw new ArgumentNullException(StringLookup.GetString(34760));
        }

        Log.Info($"{StringLookup.GetString(34650)}{Provider}{StringLookup.GetString(34676)}{sleepProvider}");
        Provider = sleepProvider;
    }
}
