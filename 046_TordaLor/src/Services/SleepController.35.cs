/*
 * Keeps one lazily created, process-wide holder of the sleep provider, which starts as
 * DefaultSleepProvider and is replaced only through SetProvider; that method rejects null and logs
 * the old and new provider before swapping.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy&lt;T&gt; in its default mode runs the private constructor once, even when the first
    /// accesses are concurrent.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());
    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Changing sleep provider: {Provider} => {provider}");
        Provider = provider;
    }
}
