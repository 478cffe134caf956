/*
 * Holds one lazily created, process-wide sleep controller whose current sleep provider starts as a
 * thread-sleep provider and can be swapped at run time. Each swap is logged with the old and new
 * providers.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// The default Lazy mode creates the instance once, even when first accessed from several
    /// threads.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier =
        new(() => new SleepController());

    private ISleepProvider currentProvider;

    private SleepController()
    {
        Provider = new ThreadSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => currentProvider;
        private set => currentProvider = value;
    }

    public void SetProvider(ISleepProvider provider)
    {
        // A null provider is rejected, so Provider is never null.
        if (provider == null)
            throw new ArgumentNullException(StringResources.bcffcerufo(11532));
        Log.Info(
            $"{StringResources.bcffcerufo(6713)}{Provider}{StringResources.bcffcerufo(6747)}{provider}");
        Provider = provider;
    }
}
