/*
 * Holds one process-wide sleep provider that callers can swap at runtime; it starts as a
 * ThreadSleeper and is created on first access to Instance.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Logger = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy&lt;T&gt; with its default mode runs the factory once, even when several threads touch
    /// Instance at the same time.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());

    public static SleepController Instance => LazyInstance.Value;
    
    private SleepController()
    {
        Provider = new ThreadSleeper();
    }

    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider provider)
    {
        // Rejecting null keeps Provider always pointing at a usable provider; each swap is logged
        // with the previous and new providers.
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Logger.Info($"Changing provider - previous: {Provider}, new: {provider}");
            
        Provider = provider;
    }
}
