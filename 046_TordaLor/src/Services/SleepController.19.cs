/*
 * Holds one lazily created, process-wide controller whose sleep provider starts as a Windows
 * provider and can be replaced at runtime, with each switch logged.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy&lt;T&gt; in its default mode is thread-safe, so concurrent first reads of Instance
    /// still build a single controller.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());

    private ISleepProvider? provider;

    private SleepController()
    {
        Provider = new WindowsSleepProvider();
    }

    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider? Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider newValue)
    {
        // The null check runs before logging, so a rejected value is neither logged nor stored.
        if (newValue is null)
        {
            throw new ArgumentNullException($"New {nameof(ISleepProvider)} cannot be null");
        }

        Log.Info($"Switching {nameof(ISleepProvider)}: {Provider} => {newValue}");
        Provider = newValue;
    }
}
