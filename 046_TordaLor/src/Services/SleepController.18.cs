/*
 * Holds the process-wide sleep provider as a lazily created singleton that starts with a
 * SleepProvider and can be swapped at runtime; SetProvider refuses null and logs the old and new
 * provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy's default thread-safe mode creates the instance only once, even if several threads ask
    /// for it at the same time.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new Lazy<SleepController>(() => new SleepController());
    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new SleepProvider();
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

        Log.Info($"Changing sleep timer from {Provider} to {sleepProvider}");
        Provider = sleepProvider;
    }
}
