/*
 * Keeps one process-wide controller, built lazily the first time Instance is read, whose sleep
 * provider starts as a SleepProvider. SetProvider rejects null, logs the old and new provider, and
 * then swaps in the new one.
 */
using TordaLor.Logging;
using System;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    private static readonly Lazy<SleepController> LazyInstance = new Lazy<SleepController>(() => new SleepController());

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Changing sleep provider: {Provider} => {provider}");
        Provider = provider;
    }
}
