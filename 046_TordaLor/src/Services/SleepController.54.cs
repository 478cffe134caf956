/*
 * Holds the one process-wide sleep provider behind a lazily created singleton. It starts with a
 * SleepProvider and lets callers swap in another through SetProvider.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// The default Lazy mode runs the factory once, even under concurrent first access.
    /// </summary>
    private readonly static Lazy<SleepController> Lazy = new(() => new SleepController());

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => Lazy.Value;

    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        // A null provider is rejected, so Provider is never null.
        if (sleepProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }

        // The log names both the outgoing and the incoming provider, for tracing.
        Log.Info($"{nameof(SleepController)} replacing current sleep provider {Provider} with {sleepProvider}");
        Provider = sleepProvider;
    }
}
