/*
 * Holds the process-wide ISleepProvider behind a lazily created singleton. The provider starts as
 * DefaultSleepProvider, and SetProvider replaces it at any time, logging the old and new values.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy&lt;T&gt; defaults to thread-safe initialisation, so concurrent first reads of Instance
    /// share one controller.
    /// </summary>
    private static readonly Lazy<SleepController> Lazy = new(() => new SleepController());
    private ISleepProvider provider;

    private SleepController()
    {
        // Starts with DefaultSleepProvider as the provider until SetProvider replaces it.
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => Lazy.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        // Rejecting null keeps Provider non-null once the constructor has set the default.
        if (newProvider == null)
        {
            throw new ArgumentNullException(nameof(newProvider));
        }

        Log.Info($"Setting provider override, current: {Provider}, replacing with provider: {newProvider}");
        Provider = newProvider;
    }
}
