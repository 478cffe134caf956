/*
 * Holds one process-wide sleep provider behind a lazily built singleton, starting with the default
 * provider and letting callers swap it at run time; every switch is logged with the old and new
 * provider.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController
    : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// The instance is created on first access to Instance, and the private constructor keeps this
    /// the only instance.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new(() => new SleepController());
    private ISleepProvider sleepProvider;

    private SleepController(
    )
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    /// <summary>
    /// A null provider is rejected before logging, so Provider never becomes null.
    /// </summary>
    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
            throw new ArgumentNullException(nameof(provider));

        Log.Info(
            $"Switching sleep provider: {Provider} -> {provider}");
        Provider = provider;
    }
}
