/*
 * Holds a process-wide, lazily created sleep provider that starts as a SleepProvider and can be
 * replaced at runtime. A null replacement throws ArgumentNullException, and each change is logged.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    private static readonly Lazy<SleepController> SleepControllerInstance = new(() => new SleepController());

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => SleepControllerInstance.Value;

    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        // Logged before the swap, so the message names both the old and the new provider.
        Log.Info($"Changing {Provider} to {provider}");
        Provider = provider;
    }
}
