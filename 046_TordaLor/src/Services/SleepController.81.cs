/*
 * Holds one lazily created controller per process whose sleep provider starts as
 * DefaultSleepProvider and can be swapped at runtime through SetProvider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;
namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log;
    private static readonly Lazy<SleepController> InstanceSupplier;
    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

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

    /// <summary>
    /// Rejects null, which keeps Provider non-null because this is its only public way to change.
    /// It logs the old and new provider before replacing it.
    /// </summary>
    public void SetProvider(ISleepProvider newValue)
    {
        if ((newValue == null ? 1 : 0) != 0)
        {
            throw new ArgumentNullException("newValue");
        }

        Log.Info($"Provider: {Provider}, new provider: {newValue}");
        Provider = newValue;
    }

    static SleepController()
    {
        Log = typeof(SleepController).PrepareLogger();
        // Lazy defers construction until Instance is first read and, in its default thread-safe
        // mode, builds the controller only once.
        InstanceSupplier = new Lazy<SleepController>(() => new SleepController());
    }
}
