/*
 * Holds one process-wide, lazily created sleep provider that starts as DefaultSleepProvider and
 * can be swapped at runtime through SetProvider, which logs each replacement.
 */
namespace TordaLor.Services;

using Logging;
using Scaffolding;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    private static readonly Lazy<SleepController> LazyInstance = new(() => new());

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

    /// <summary>
    /// Rejects null, so Provider is never null after construction; the swap is a plain field write
    /// with no locking.
    /// </summary>
    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Replacing Provider {Provider} with {provider}");
        Provider = provider;
    }
}
