/*
 * Holds one process-wide sleep provider that starts as a default SleepProvider. SetProvider can
 * replace it at runtime; it rejects null and logs the old and new providers.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy's default mode is thread-safe, so concurrent first access still creates one instance.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceHolder = new(() => new SleepController());
    
    private SleepController()
    {
        Provider = new SleepProvider();
    }
    
    public static SleepController Instance => InstanceHolder.Value;

    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider target)
    {
        if (target == null)
        {
            throw new ArgumentNullException(nameof(target));
        }
        
        Log.Info($"Replacing sleep provider {Provider} to {target}");
        Provider = target;
    }
}
