/*
 * Holds one process-wide sleep provider, created lazily with a ThreadSleeper as the default.
 * Callers read it through Instance.Provider, and SetProvider replaces it after logging the change.
 */
using System;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy's default mode is thread-safe, so concurrent first access builds a single instance.
    /// </summary>
    private static readonly Lazy<SleepController> INSTANCE = new(static () => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new ThreadSleeper();
    }

    public static SleepController Instance => INSTANCE.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        // Rejecting null keeps Provider non-null after construction.
        if (sleepProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }

        Log.Info($"Changing sleep provider from {Provider} to {sleepProvider}");
        Provider = sleepProvider;
    }
}
