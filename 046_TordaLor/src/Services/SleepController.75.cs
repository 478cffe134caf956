/*
 * Holds one process-wide sleep provider, which starts as a default SleepProvider and can be
 * swapped at runtime; each change is logged.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy defers construction until Instance is first read and, in its default mode, builds the
    /// instance only once across threads.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new(() => new SleepController());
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
        if (newProvider == null)
        {
            throw new ArgumentNullException($"{nameof(ISleepProvider)} is required");
        }

        Log.Info($"Changing sleep provider {Provider} => {newProvider}");
        Provider = newProvider;
    }
}
