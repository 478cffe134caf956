/*
 * Holds one process-wide controller whose sleep provider starts as a NativeSleepProvider.
 * SetProvider replaces the provider, rejects null and logs the old and new provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy's default thread-safe mode builds the single instance on the first read of Instance.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceFactory =
        new(static () => new SleepController());

    private ISleepProvider sleepProvider;

    private SleepController()
    {
        Provider = new NativeSleepProvider();
    }

    public static SleepController Instance => InstanceFactory.Value;

    public ISleepProvider Provider
    {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }

        // The log line is written before the swap, so it still shows the outgoing provider.
        Log.Info($"Changing sleep provider from {Provider} -> {newProvider}");
        Provider = newProvider;
    }
}
