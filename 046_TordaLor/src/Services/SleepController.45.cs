/*
 * Keeps one process-wide holder of the current sleep provider, created lazily with a default
 * provider and replaceable at runtime through SetProvider, which logs the old and new providers on
 * every swap.
 */
using System;
using System.Collections.Concurrent;
using CliWrap;
using CliWrap.Buffered;
using Microsoft.Win32;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private ISleepProvider provider;
    
    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy&lt;T&gt; with the default constructor is thread-safe, so concurrent first reads of
    /// Instance still build only one controller.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());
    
    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    /// <summary>
    /// A null provider throws before logging or assigning, so Provider is never left null.
    /// </summary>
    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new ArgumentNullException(nameof(newProvider));
        }
        
        Log.Info($"Overriding current sleep provider - {Provider} with: {newProvider}");
        Provider = newProvider;
    }
}
