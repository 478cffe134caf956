/*
 * Holds the process-wide sleep provider in a lazily created singleton. It starts with
 * DefaultSleepProvider and can be changed only through SetProvider, which rejects null and logs
 * the old and new providers.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy's default mode builds the single instance once, even if several threads ask for it at
    /// the same time.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => provider;
        // The private setter makes SetProvider the only outside way to change the provider.
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        if (sleepProvider is null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(40638));
        }

        Log.Info($"{ResourceStrings.GetString(40680)}{Provider}{ResourceStrings.GetString(40448)}{sleepProvider}");
        Provider = sleepProvider;
    }
}
