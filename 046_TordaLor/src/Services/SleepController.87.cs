/*
 * Holds the process-wide sleep provider in a lazily created singleton. It starts with a
 * DefaultSleepProvider, and SetProvider swaps that provider at runtime, rejecting null and logging
 * both the old and new providers.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy&lt;T&gt; with its default mode builds the instance once, even under concurrent first
    /// access.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => LazyInstance.Value;

    private ISleepProvider sleepProvider;

    public ISleepProvider Provider
    {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    /// <summary>
    /// This is the only way to change the provider after construction, because the setter is
    /// private.
    /// </summary>
    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }
        
        Log.Info($"Overriding sleep provider: {Provider} with new provider: {provider}");
        Provider = provider;
    }
}
