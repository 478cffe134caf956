/*
 * Holds one process-wide sleep provider behind a lazily created singleton. It starts with a
 * default provider, and any caller can swap it through SetProvider, which logs the old and new
 * providers.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy defers construction until Instance is first read, and builds the object only once even
    /// when threads race.
    /// </summary>
    private static readonly Lazy<SleepController> current = new(() => new SleepController());
    
    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => current.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    /// <summary>
    /// A null provider is rejected before logging or assignment, so Provider is never null.
    /// </summary>
    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new ArgumentNullException(nameof(newProvider));
        }
        
        Log.Info($"Setting new provider: {Provider} -> {newProvider}");
        Provider = newProvider;
    }
}
