/*
 * Holds a process-wide, lazily created sleep provider that starts as DefaultSleepProvider and can
 * be swapped at run time. A null replacement is rejected with ArgumentNullException, and each swap
 * logs both the old and the new provider at info level.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    private static readonly Lazy<SleepController> InstanceHolder = new Lazy<SleepController>(() => new SleepController());

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => InstanceHolder.Value;

    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Provider update: {Provider} => {provider}");
        Provider = provider;
    }
}
