/*
 * Holds one lazily created, process-wide instance with the current sleep provider. It starts as a
 * SleepProvider and can be swapped at run time through SetProvider, which logs the old and new
 * provider.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly Logging.IFluentLog Log = typeof(SleepController).PrepareLogger();
    private SleepController()
    {
        Provider = new SleepProvider();
    }

    private static readonly Lazy<SleepController> InstanceLazy = new Lazy<SleepController>(() => new SleepController());
    public static SleepController Instance => InstanceLazy.Value;

    private ISleepProvider provider;
    
    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        // Rejecting null keeps Provider non-null after construction.
        if (sleepProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }
        
        Log.Info($"Replacing sleep provider, current: {Provider}, new: {sleepProvider}");
        Provider = sleepProvider;
    }
}
