/*
 * A lazily created, process-wide singleton that holds the current sleep provider. It starts with
 * WaitHandleSleepProvider, and SetProvider can replace it with any non-null provider, logging each
 * change.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy&lt;T&gt; in its default thread-safe mode builds the single instance on the first read
    /// of Instance.
    /// </summary>
    private static readonly Lazy<SleepController> instance = new(() => new SleepController());

    private ISleepProvider sleepProvider;

    private SleepController()
    {
        Provider = new WaitHandleSleepProvider();
    }

    public static SleepController Instance => instance.Value;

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

        // The log line runs before the assignment, so it can name both the outgoing and the
        // incoming provider.
        log.Info($"Changing current sleep provider from {Provider} to {provider}");
        Provider = provider;
    }
}
