/*
 * Holds one process-wide, lazily created sleep controller that starts with a thread-based sleep
 * provider and lets callers swap in another provider, logging each change.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    private static readonly Lazy<SleepController> provider = new(() => new SleepController());
    private ISleepProvider provider_;

    private SleepController()
    {
        Provider = new ThreadSleepProvider();
    }

    public static SleepController Instance => provider.Value;

    public ISleepProvider Provider
    {
        get => provider_;
        private set => provider_ = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        // A null provider is rejected before anything is logged, so this method never sets
        // Provider to null.
        if (newProvider == null)
        {
            throw new ArgumentNullException(nameof(newProvider));
        }
        Log.Info(
            $"Sleep controller is changing its provider from {Provider} to {newProvider}");

        Provider = newProvider;
    }
}
