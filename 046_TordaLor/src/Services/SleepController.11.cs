/*
 * Holds one process-wide, lazily created sleep provider that starts as a SleepProvider and can be
 * swapped through SetProvider, which rejects null and logs the old and new providers.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy&lt;T&gt; uses thread-safe creation by default, so concurrent first reads of Instance
    /// share one object.
    /// </summary>
    private static readonly Lazy<SleepController> Lazy = new(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => Lazy.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider is null)
        {
            throw new ArgumentNullException(nameof(newProvider));
        }

        Log.Info($"Changing Provider Old: {Provider}; new: {newProvider}");
        Provider = newProvider;
    }
}
