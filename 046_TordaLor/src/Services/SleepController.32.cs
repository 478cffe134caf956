/*
 * Holds one lazily created, process-wide SleepController whose Provider starts as a
 * DefaultSleepProvider. SetProvider swaps that provider at runtime, rejects null, and logs the old
 * and new providers.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy's default thread-safe mode makes sure only one instance is ever built, even when first
    /// accessed from several threads.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());
    private ISleepProvider sleepProvider;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider {
        get {
            return sleepProvider;
        }
        private set {
            sleepProvider = value;
        }
    }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(StringLookup.GetText(31748));
        }

        // The swap is a plain field write with no lock; callers that read Provider concurrently
        // may still see the old provider.
        Log.Info($"{StringLookup.GetText(31874)}{Provider}{StringLookup.GetText(31944)}{provider}");
        Provider = provider;
    }
}
