/*
 * Holds one lazily created, process-wide sleep provider that starts as a GlobalSleepProvider and
 * can be swapped at runtime through SetProvider, which rejects null and logs the old and new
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
    /// Lazy&lt;T&gt; defaults to thread-safe initialization, so concurrent first reads of Instance
    /// build only one controller.
    /// </summary>
    private static readonly Lazy<SleepController> lazyInstance = new Lazy<SleepController>(() => new SleepController());

    private ISleepProvider sleepProvider;

    private SleepController()
    {
        Provider = new GlobalSleepProvider();
    }

    public static SleepController Instance => lazyInstance.Value;

    public ISleepProvider Provider
    {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Changing sleep provider from {Provider} to {provider}");
        Provider = provider;
    }
}
