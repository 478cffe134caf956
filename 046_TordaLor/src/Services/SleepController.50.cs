/*
 * Holds one process-wide, lazily created controller that owns the current ISleepProvider. It
 * starts with a WindowsSleepProvider, and SetProvider swaps it for a non-null replacement and logs
 * both the old and new provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy defers building the controller and its provider until Instance is first read.
    /// </summary>
    private static readonly Lazy<SleepController> StaticController = new Lazy<SleepController>(static () => new SleepController());

    private SleepController()
    {
        Provider = new WindowsSleepProvider();
    }

    public static SleepController Instance => StaticController.Value;

    /// <summary>
    /// Private setter: SetProvider is the only way to change this from outside.
    /// </summary>
    public ISleepProvider Provider { get; private set; }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        if (sleepProvider == null)
        {
            // Rejecting null keeps Provider non-null for every caller.
            throw new ArgumentNullException(nameof(sleepProvider));
        }

        Log.Info($"Replacing current sleep provider: {Provider} with {sleepProvider}");
        Provider = sleepProvider;
    }
}
