/*
 * Holds one process-wide ISleepProvider, starting with DefaultSleepProvider, which callers reach
 * through the lazily created Instance and can replace with SetProvider.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// With Lazy's default thread-safe mode, a concurrent first access still creates only one
    /// controller.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => provider;

        private set => provider = value;
    }

    /// <summary>
    /// Null is rejected so Provider is never null, and each replacement logs both the old and the
    /// new provider.
    /// </summary>
    public void SetProvider(ISleepProvider sleepProvider)
    {
        if (sleepProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }

        Log.Info($"Sleep provider replacement: {Provider} with {sleepProvider}");
        Provider = sleepProvider;
    }
}
