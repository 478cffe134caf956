/*
 * Holds one process-wide sleep provider behind a lazily created singleton. Callers read Provider,
 * and SetProvider swaps it after rejecting null and logging the old and new values.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class DefaultSleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(DefaultSleepController).PrepareLogger();

    /// <summary>
    /// Lazy&lt;T&gt; in its default thread-safe mode runs the private constructor once, on the
    /// first read of Instance.
    /// </summary>
    private static readonly Lazy<DefaultSleepController> LazyInstance = new(() => new DefaultSleepController());
    private        ISleepProvider                        provider;

    /// <summary>
    /// The provider type DefaultSleepProvider is the starting provider until SetProvider replaces it.
    /// </summary>
    private DefaultSleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static DefaultSleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider is null)
        {
            throw new ArgumentNullException("newProvider");
        }

        Log.Info($"Replacing {Provider} with {newProvider}");
        // The write is a plain field assignment, so readers on other threads may briefly still see
        // the previous provider.
        Provider = newProvider;
    }
}
