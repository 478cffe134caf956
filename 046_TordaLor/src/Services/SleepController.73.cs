/*
 * Keeps one process-wide controller holding the active sleep provider. It starts with
 * SleepProvider, and SetProvider swaps it after rejecting null and logging the old and new values.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy builds the instance once, thread-safely, on first access to Instance.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());

    private ISleepProvider provider;
    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        Log.Info($"Updating SleepProvider: {Provider} => {value}");
        Provider = value;
    }
}
