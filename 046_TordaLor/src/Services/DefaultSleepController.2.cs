/*
 * Holds one process-wide sleep provider behind a lazily created singleton. It starts with an
 * ExecutionStateSleepProvider, and SetProvider swaps it: a null argument is rejected, and the old
 * and new providers are logged before the replacement.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class DefaultSleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(DefaultSleepController).PrepareLogger();
    // ReSharper disable once HeapView.ObjectAllocation.Evident
    private static readonly Lazy<DefaultSleepController> LazyInstance = new(() => new DefaultSleepController());

    private ISleepProvider provider;

    private DefaultSleepController()
    {
        Provider = new ExecutionStateSleepProvider();
    }

    public static DefaultSleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider sleepProvider)
    {
        if (sleepProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }

        Log.Info($"Updating sleep provider from {Provider} to {sleepProvider}");
        
        Provider = sleepProvider;
    }
}
