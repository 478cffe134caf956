/*
 * Holds the single process-wide sleep provider, starting with the default one. Callers read
 * Provider through Instance, and SetProvider swaps it after logging both the old and the new
 * provider.
 */
using System;
using System.Reactive.Disposables;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy builds the one instance on first access to Instance, so the private constructor runs at
    /// most once.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());

    private ISleepProvider provider;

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

    public void SetProvider(ISleepProvider value)
    {
        // Rejecting null means Provider can never be null after construction.
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        Log.Info($"Switching sleep provider {Provider} => {value}");
        Provider = value;
    }
}
