/*
 * Holds the one process-wide sleep provider behind a lazily created singleton. It starts with
 * DefaultSleepProvider, and SetProvider swaps it at any later time.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    private static readonly Lazy<SleepController> InstanceHolder = new(() => new SleepController());

    public static SleepController Instance => InstanceHolder.Value;

    private ISleepProvider sleepProvider;

    public ISleepProvider Provider
    {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        // A null provider is rejected, so Provider is never null after construction.
        if (sleepProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }

        // The old and new providers are logged before the field is overwritten.
        Log.Info($"Replacing sleep provider: {Provider} -> {sleepProvider}");
            
        Provider = sleepProvider;
    }

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }
}
