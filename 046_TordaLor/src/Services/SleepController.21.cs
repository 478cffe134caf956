/*
 * Holds the process-wide power-management provider behind a lazily built singleton. The provider
 * starts as a SystemPowerOverrider and can be replaced only through SetProvider, which rejects
 * null and logs the old and new provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy&lt;T&gt; in its default mode is thread-safe, so concurrent first reads of Instance
    /// still share one controller.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new SystemPowerOverrider();
    }

    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        // Private, so outside code can only go through SetProvider's null check.
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Setting power management provider, currentProvider={Provider}, newProvider={provider}");
        Provider = provider;
    }
}
