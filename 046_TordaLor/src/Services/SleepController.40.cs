/*
 * Keeps one process-wide holder of the current sleep provider. The holder is created lazily on
 * first Instance access and starts with DefaultSleepProvider, and SetProvider swaps the provider
 * at runtime.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger(null);
    private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            // A null provider is rejected here, so Provider is never null once the instance
            // exists.
            throw new ArgumentNullException(FormatStrings.nsbqokqifo(36083));
        }

        // Logs both the outgoing and the incoming provider before the swap.
        Log.Info($"{FormatStrings.nsbqokqifo(36048)}{Provider}{FormatStrings.nsbqokqifo(35894)}{provider}");
        Provider = provider;
    }
}
