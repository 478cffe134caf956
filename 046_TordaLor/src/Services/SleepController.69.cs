/*
 * Keeps one process-wide controller that holds the current ISleepProvider. It starts with a
 * SleepProvider, and SetProvider replaces it after rejecting null and logging the old and new
 * provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy's default thread-safe mode builds only one instance, even when several threads first
    /// read Instance at once.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new Lazy<SleepController>(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance
    {
        get { return LazyInstance.Value; }
    }

    public ISleepProvider Provider
    {
        get { return provider; }
        private set { provider = value; }
    }

    public void SetProvider(ISleepProvider major)
    {
        if (major == null)
        {
            throw new ArgumentNullException(nameof(major));
        }
        Log.Info($"Overriding Sleep Provider from {Provider} to {major}");
        Provider = major;
    }
}
}
