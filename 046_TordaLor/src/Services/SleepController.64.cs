/*
 * Holds one process-wide ISleepProvider. It is created lazily on the first Instance access with a
 * DefaultSleepProvider, and SetProvider can swap it later.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    private static readonly Lazy<SleepController> LazyController = new(() => new SleepController());

    private ISleepProvider provider;
    
    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => LazyController.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        // Rejecting null keeps Provider non-null at all times.
        if (sleepProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }

        // Logs both the old and the new provider before the swap.
        Log.Info($"Replacing sleep provider {Provider} with {sleepProvider}");
        Provider = sleepProvider;
    }
}
