/*
 * Holds one lazily created, process-wide controller that exposes the current sleep provider,
 * starting with the default one. SetProvider rejects null, logs the old and new provider, then
 * replaces it.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy&lt;T&gt; built from a factory is thread-safe by default, so the private constructor
    /// runs once.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new SleepProviderDefault();
    }

    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        if (sleepProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }
        Log.Info($"Current Provider: {Provider} => {sleepProvider}");
        Provider = sleepProvider;
    }
}
