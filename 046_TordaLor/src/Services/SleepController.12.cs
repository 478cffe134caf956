/*
 * Provides a single, lazily created instance that holds the current sleep provider. It starts with
 * a default SleepProvider, and SetProvider can replace it.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    private static readonly Lazy<SleepController> LazyInstance =
        new(() => new SleepController());

    private ISleepProvider sleepProvider;

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider
    {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    public void SetProvider(ISleepProvider value)
    {
        // Null is rejected, so Provider never returns null. Each replacement is logged with both
        // the old and the new provider.
        if (value == null)
        {
            throw new ArgumentNullException();
        }

        Log.Info($"Switching sleepProvider from {Provider} to {value}");
        Provider = value;
    }
}
