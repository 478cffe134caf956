/*
 * Holds one process-wide sleep provider behind a lazily created singleton; it starts with
 * DefaultSleepProvider, and SetProvider replaces it after logging the old and new provider.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class DefaultSleepController
    : ISleepController
{
    private static readonly IFluentLog Log = typeof(DefaultSleepController).PrepareLogger();

    /// <summary>
    /// Lazy in its default mode builds the instance only once, on the first read of Instance, even
    /// when several threads read it at the same time.
    /// </summary>
    private static readonly Lazy<DefaultSleepController> LazyInstance = new(() => new DefaultSleepController());

    private DefaultSleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static DefaultSleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
            throw new ArgumentNullException(ResourceStrings.GetString(22501));
        Log.Info($"{ResourceStrings.GetString(22508)}{Provider}{ResourceStrings.GetString(22470)}{provider}");
        Provider = provider;
    }
}
