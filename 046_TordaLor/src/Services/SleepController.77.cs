/*
 * Holds the process-wide sleep provider behind a lazily created singleton; it starts with
 * DefaultSleepProvider, and SetProvider swaps it after logging both the old and the new provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            // A null provider is rejected, so Provider is never null once the constructor has run.
            throw new ArgumentNullException("newProvider");
        }

        Log.Info($"Existing sleep provider {Provider}, assigning {newProvider}");
        Provider = newProvider;
    }

    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    private ISleepProvider provider;
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());
}
