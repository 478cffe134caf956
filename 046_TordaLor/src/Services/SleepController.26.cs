/*
 * Holds a process-wide, lazily created singleton that exposes the current sleep provider. It
 * starts with a default SleepProvider and lets callers swap it, logging both the old and the new
 * provider on each swap.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy&lt;T&gt; in its default mode is thread-safe, so concurrent first access still creates
    /// one instance.
    /// </summary>
    private static readonly Lazy<SleepController> LazySleepControllerInstance = new(() => new SleepController());

    private ISleepProvider provider;
        
    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => LazySleepControllerInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider newSleepProvider)
    {
        if (newSleepProvider == null)
        {
            // Rejecting null keeps Provider non-null for every reader after construction.
            throw new ArgumentNullException(nameof(newSleepProvider));
        }
        
        Log.Info($"Changing sleep provider from {Provider} to {newSleepProvider}");
        Provider = newSleepProvider;
    }
}
