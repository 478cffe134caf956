/*
 * Holds the process-wide sleep provider as a lazily created singleton that starts with a
 * SleepProvider. SetProvider swaps it at runtime, rejects null and logs the change.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy creates the instance on first access to Instance, and only once.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSource = new(() => new SleepController());

    private ISleepProvider sleepProvider;

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => InstanceSource.Value;

    public ISleepProvider Provider {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new ArgumentNullException(nameof(newProvider));
        }

        // Logs the old and new provider before the swap.
        Log.Info($"[SleepController] Changing provider from {Provider} to {newProvider}");
        Provider = newProvider;
    }
}
