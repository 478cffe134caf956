/*
 * Holds the process-wide sleep provider behind a lazily created singleton. The private constructor
 * installs a SleepProvider, and SetProvider swaps in a replacement after logging the old and new
 * providers.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        // A null provider is rejected before anything is logged, so this path never sets Provider
        // to null.
        if (newProvider == null)
        {
            throw new ArgumentNullException(StringResolver.GetString(29365));
        }
        Log.Info($"{StringResolver.GetString(29286)}{Provider}{StringResolver.GetString(29250)}{newProvider}");
        Provider = newProvider;
    }
}
