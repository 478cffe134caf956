/*
 * Keeps one process-wide sleep provider behind a lazily created singleton, starting with
 * DefaultSleepProvider; SetProvider swaps it after rejecting null and logging both the old and new
 * provider.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy's default thread-safety mode runs the private constructor once, even when the first
    /// accesses to Instance are concurrent.
    /// </summary>
    private static readonly System.Lazy<SleepController> LazyInstance = new(() => new());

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

    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new System.ArgumentNullException(nameof(newProvider));
        }
        Log.Info($"Replacing provider {Provider} => {newProvider}");
        Provider = newProvider;
    }
}
