/*
 * Exposes a process-wide, lazily created singleton that holds the current ISleepProvider. It
 * starts with a SleepProvider, and SetProvider can replace it.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy&lt;T&gt; in its default mode creates the instance once, even on concurrent first
    /// access.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());
    private ISleepProvider provider;

    private SleepController()
    {
        provider = new SleepProvider();
    }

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

    /// <summary>
    /// Rejecting null keeps Provider non-null. Both the old and the new provider are logged before
    /// the swap.
    /// </summary>
    public void SetProvider(ISleepProvider sleepProvider)
    {
        if (sleepProvider == null)
        {
            throw new ArgumentNullException("sleepProvider");
        }

        Log.Info($"Changing {Provider} with new {sleepProvider}");
        Provider = sleepProvider;
    }
}
