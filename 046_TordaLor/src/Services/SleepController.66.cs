/*
 * Holds one process-wide sleep provider behind a lazily created singleton. It starts as a
 * SleepProvider and can be swapped at runtime through SetProvider, which logs the old and the new
 * provider.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    private static readonly Lazy<SleepController> Singleton = new(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => Singleton.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    /// <summary>
    /// Null is rejected with ArgumentNullException, so Provider is never null after construction.
    /// </summary>
    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }
            
        Log.Info($@"[Sleep] Overriding sleep provider {Provider} by {provider}");

        Provider = provider;
    }
}
