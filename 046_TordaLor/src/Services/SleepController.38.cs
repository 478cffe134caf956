/*
 * Holds one process-wide ISleepProvider behind a lazily created singleton. It starts with a
 * WaitHandleSleepProvider, and SetProvider swaps it, rejecting null and logging the old and new
 * provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy&lt;T&gt; with its default mode creates the instance once, even if threads race on first
    /// access.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceLocal = new(() => new());

    private ISleepProvider provider;

    public static SleepController Instance => InstanceLocal.Value;

    private SleepController()
    {
        Provider = new WaitHandleSleepProvider();
    }

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        if (sleepProvider is null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }

        Log.Info($"Sleep provider is changed {Provider} ==> {sleepProvider}");
        Provider = sleepProvider;
    }
}
