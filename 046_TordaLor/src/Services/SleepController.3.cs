/*
 * Holds one process-wide sleep provider behind a lazily created singleton, starting with a
 * wait-handle based provider; SetProvider swaps it at run time, rejecting null and logging the old
 * and new providers before switching.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// The default Lazy&lt;T&gt; mode makes first-access creation thread-safe.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new WaitHandleSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get
        {
            return provider;
        }
        private set
        {
            provider = value;
        }
    }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException("provider");
        }

        Log.Info($"Current sleep provider: {Provider}, switching to: {provider}");
        Provider = provider;
    }
}
