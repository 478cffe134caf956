/*
 * Holds one process-wide sleep provider, which starts as a new SleepProvider and can be replaced
 * through SetProvider. SetProvider rejects null and logs the old and new provider before the swap.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Scaffolding;
using TordaLor.Logging;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy&lt;T&gt; with its default mode builds the single instance on first access to Instance,
    /// even if several threads ask for it at once.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new Lazy<SleepController>(() => new SleepController());
    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new SleepProvider();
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
            throw new ArgumentNullException(nameof(newProvider));
        }

        Log.Info($"Old provider={Provider} new provider={newProvider}");
        Provider = newProvider;
    }
}
