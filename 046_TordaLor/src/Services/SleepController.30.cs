/*
 * Holds one process-wide sleep provider. The controller is built lazily on first access to
 * Instance and starts with an NtSleepProvider, which SetProvider can replace at runtime while
 * logging the switch.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy in its default mode builds the controller only once, even when several threads read
    /// Instance at the same time.
    /// </summary>
    private static readonly Lazy<SleepController> instanceValue = new(() => new SleepController());
    private ISleepProvider sleepProvider;

    private SleepController()
    {
        Provider = new NtSleepProvider();
    }

    public static SleepController Instance => instanceValue.Value;

    public ISleepProvider Provider
    {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    public void SetProvider(ISleepProvider value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }
        Log.Info($"Changing provider from {Provider} to {value}");
        Provider = value;
    }
}
