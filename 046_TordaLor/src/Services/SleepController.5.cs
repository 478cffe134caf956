using System;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Logger = typeof(SleepController).PrepareLogger();

    private ISleepProvider provider;

    /// <summary>
    /// Lazy&lt;T&gt; defaults to thread-safe creation, so concurrent first reads of Instance still
    /// build a single controller.
    /// </summary>
    private static readonly Lazy<SleepController> 
        lazy = new(() => new SleepController());

    /// <summary>
    /// Gets the singleton instance to use
    /// </summary>
    public static SleepController Instance => lazy.Value;

    private SleepController()
    {
        // Starts with SleepProvider so Provider is never null; SetProvider keeps it that way by
        // rejecting null.
        Provider = new SleepProvider();
    }

    /// <summary>
    /// Gets the current <see cref="ISleepProvider" />. Don't cache this value if you	  
    /// expect to be able to switch providers and have your new provider honored
    /// </summary>
    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    /// <summary>
    /// Set the <see cref="ISleepProvider" /> to use instead of the "default" one
    /// </summary>
    /// <param name="sleepProvider">The new sleep provider to use.</param>
    public void SetProvider(ISleepProvider sleepProvider)
    {
        if (sleepProvider == null)
        {
            throw new ArgumentNullException(nameof(sleepProvider));
        }

        // Logged before the swap so the message still shows the old provider.
        Logger.Info($"[SleepController.SetProvider] Changing SleepProvider from {Provider} to {sleepProvider}");
        Provider = sleepProvider;
    }
}
