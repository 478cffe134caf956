/*
 * Holds the process-wide singleton that exposes the current ISleepProvider, starting with
 * DefaultSleepProvider and replaceable through SetProvider, which rejects null and logs the old
 * and new providers before swapping.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy in its default mode builds the instance once even under concurrent first access.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new(() => new SleepController());
    private ISleepProvider sleepProvider;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Existing sleep provider: {Provider}, new provider: {provider}");
        Provider = provider;
    }
}
