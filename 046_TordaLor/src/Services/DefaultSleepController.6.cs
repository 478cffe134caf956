/*
 * Holds one process-wide sleep controller, created lazily when Instance is first read. Its
 * Provider starts as a SleepProvider and can be swapped at runtime through SetProvider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class DefaultSleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(DefaultSleepController).PrepareLogger();

    private static readonly Lazy<DefaultSleepController> InstanceLazy = new(() => new DefaultSleepController());

    private DefaultSleepController()
    {
        Provider = new SleepProvider();
    }

    public static DefaultSleepController Instance => InstanceLazy.Value;

    public ISleepProvider Provider { get; private set; }

    /// <summary>
    /// Rejects null so Provider never becomes empty, and logs the old and new provider before
    /// assigning.
    /// </summary>
    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Switching sleep provider from {Provider} to {provider}");
        Provider = provider;
    }
}
