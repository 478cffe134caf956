/*
 * Provides one shared, lazily created controller whose sleep provider starts as a new
 * SleepProvider. SetProvider can swap that provider at run time: it rejects null and logs the old
 * and new providers first.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepControllerImpl : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepControllerImpl).PrepareLogger();

    /// <summary>
    /// Construction is deferred until Instance is first read, and Lazy's default thread-safe mode
    /// builds the single instance once.
    /// </summary>
    private static readonly Lazy<SleepControllerImpl> InstanceValue = new(() => new SleepControllerImpl());
    private ISleepProvider provider;

    private SleepControllerImpl()
    {
        Provider = new SleepProvider();
    }

    public static SleepControllerImpl Instance => InstanceValue.Value;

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

        Log.Info($"[SleepController] Old provider: {Provider}, new provider: {sleepProvider}");
        Provider = sleepProvider;
    }
}
