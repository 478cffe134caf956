/*
 * Holds one process-wide, lazily created controller that exposes the current sleep provider; it
 * starts with a SleepProvider, and SetProvider logs the old and new provider before replacing it.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy in its default mode is thread-safe, so concurrent first reads of Instance still create
    /// a single controller.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());

    public static SleepController Instance => InstanceSupplier.Value;

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        // Rejecting null keeps Provider non-null from construction onward.
        if (sleepProvider == null)
        {
            throw new ArgumentNullException("sleepProvider");
        }
        Log.Info($"Current sleep provider: {Provider}. Requested: {sleepProvider}");
        Provider = sleepProvider;
    }
}
