/*
 * Keeps one lazily created, process-wide controller whose ISleepProvider starts as a
 * SleepProvider. SetProvider swaps it, rejecting null and logging the replacement.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy&lt;T&gt; defaults to thread-safe initialization, so concurrent first reads of Instance
    /// build only one controller.
    /// </summary>
    private static readonly Lazy<SleepController> instance = new(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => instance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new ArgumentNullException();
        }

        Log.Info($"Resetting sleep provider {Provider} with {newProvider}");
        Provider = newProvider;
    }
}
