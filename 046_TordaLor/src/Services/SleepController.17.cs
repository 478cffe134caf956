/*
 * Keeps one process-wide controller, created lazily with a SleepProvider, whose provider can later
 * be swapped for another ISleepProvider. Each swap is logged with the old and new provider.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy&lt;T&gt; in its default mode is thread-safe, so concurrent first reads of Instance
    /// build only one controller.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceLazy = new(() => new SleepController()); 
        
    private ISleepProvider provider;
        
    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => InstanceLazy.Value;
        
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
            
        Log.Info($"Sleep provider changed: {Provider} -> {newProvider}");
        Provider = newProvider;
    }
}
