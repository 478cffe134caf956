/*
 * Holds a single lazily created SleepController that exposes the current ISleepProvider. It starts
 * with a DefaultSleepProvider, and SetProvider swaps in another after rejecting null, logging the
 * old and new provider.
 */
using TordaLor.Scaffolding;
using System;
using JetBrains.Annotations;
using TordaLor.Logging;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy&lt;T&gt; with its default mode builds the instance once, on first access to Instance.
    /// </summary>
    private static readonly Lazy<SleepController> SleepControllerInstanceHolder = new(() => new SleepController());
    private ISleepProvider sleepProvider;

    private SleepController()
    {
        // Starts with DefaultSleepProvider until SetProvider replaces it.
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => SleepControllerInstanceHolder.Value;
    public ISleepProvider Provider { get => sleepProvider; private set => sleepProvider = value; }

    public void SetProvider([NotNull] ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Config Provider - old: {Provider}, new: {provider}");
        Provider = provider;
    }
}
