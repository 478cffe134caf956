using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

/// <summary>
/// Use it when You want to hook busy-waits or manual Thread.Sleep() invocations and you don't have access to the invoked code
/// </summary>
internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy creates one shared instance on first access and is thread-safe by default.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSource = new(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        // Starts with the default SleepProvider until SetProvider replaces it.
        Provider = new SleepProvider();
    }

    public static SleepController Instance => InstanceSource.Value;

    public ISleepProvider Provider { get => provider; private set => provider = value; }

    /// <summary>
    /// Null is rejected before logging, so Provider is never null after construction.
    /// </summary>
    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider is null)
        {
            throw new ArgumentNullException(nameof(newProvider));
        }
            
        Log.Info($"[QPC] Replacing sleep service provider: {Provider} -> {newProvider}");
        Provider = newProvider;
    }
}
