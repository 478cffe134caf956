/*
 * Holds the process-wide sleep provider. A lazily created single instance starts with a full-power
 * provider, and SetProvider swaps it after logging the old and new ones, rejecting null.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy creation means the private constructor runs once, on first access to Instance.
    /// </summary>
    private static readonly Lazy<SleepController> PowerSettingsController = new(() => new SleepController());

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new FullPowerSleepProvider();
    }

    public static SleepController Instance => PowerSettingsController.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new ArgumentNullException(nameof(newProvider));
        }
            
        Log.Info($"Current provider - {Provider}, setting provider to {newProvider}");
        Provider = newProvider;
    }
}
