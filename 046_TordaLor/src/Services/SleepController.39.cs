/*
 * Holds one process-wide sleep provider behind a lazily created singleton. It starts with a
 * SleepProvider, and SetProvider replaces it after rejecting null and logging the old and new
 * provider.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private ISleepProvider sleepProvider;

    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    /// <summary>
    /// Lazy's default thread-safe mode creates a single instance even when several threads ask for
    /// it first at once.
    /// </summary>
    private static readonly Lazy<SleepController> instance = new(() => new SleepController());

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

        Log.Info($"Changing sleeping provider: {Provider} -> {provider}");
        Provider = provider;
    }
}
