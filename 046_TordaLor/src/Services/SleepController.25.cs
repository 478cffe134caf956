/*
 * Holds the process-wide sleep provider behind a lazily created singleton, starting with a default
 * provider that callers may replace.
 */
using System;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy creates the instance on first access, and only once even when several threads reach it
    /// together.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new(() => new SleepController());
    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    [NotNull]
    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    /// <summary>
    /// Only way to change the provider; a null argument throws and leaves the current provider in
    /// place, and each change is logged at info level.
    /// </summary>
    public void SetProvider([NotNull] ISleepProvider sleepProvider)
    {
        if (sleepProvider == null)
            throw new ArgumentNullException("sleepProvider");
        Log.Info($"Changing sleep provider from {Provider} to {sleepProvider}");
        Provider = sleepProvider;
    }
}
