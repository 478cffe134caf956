/*
 * Keeps one lazily created, process-wide holder of the active ISleepProvider. It starts with
 * DefaultSleepProvider, and SetProvider replaces it after logging the old and new providers.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private ISleepProvider provider;

    private static readonly IFluentLog Log;

    private static readonly Lazy<SleepController> LazyInstance;

    public static SleepController Instance => LazyInstance.Value;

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

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public void SetProvider(ISleepProvider provider)
    {
        // Rejecting null means Provider is never null.
        if (provider == null)
        {
            throw new ArgumentNullException(StringDecryptor.GetTableString(26773));
        }
        Log.Info($"{StringDecryptor.GetTableString(27502)}{Provider}{StringDecryptor.GetTableString(27464)}{provider}");
        // The replacement is a plain field write with no lock; callers already holding the old
        // provider keep using it.
        Provider = provider;
    }

    static SleepController()
    {
        Log = TypeExtensions.PrepareLogger(typeof(SleepController));
        // Lazy's default thread-safety mode runs the factory once, even under concurrent first
        // access.
        LazyInstance = new Lazy<SleepController>(() => new SleepController());
    }
}
