/*
 * Holds the process-wide sleep provider behind a lazily created singleton. The private constructor
 * installs a SystemSleepProvider, Instance creates the object on first access, and SetProvider
 * swaps in a replacement after logging the old and new provider.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Logger = typeof(SleepController).PrepareLogger();
    private static readonly Lazy<SleepController> SleepControllerInstance = new(() => new SleepController());

    private ISleepProvider provider;
        
    private SleepController()
    {
        Provider = new SystemSleepProvider();
    }

    public static SleepController Instance => SleepControllerInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider value)
    {
        // A null provider is rejected before logging or assignment, so Provider stays non-null
        // after construction.
        if (value is null)
        {
            throw new ArgumentNullException(nameof(value));
        }
        Logger.Info($"Changing sleep provider: {Provider} => {value}");
        Provider = value;

    }
}
