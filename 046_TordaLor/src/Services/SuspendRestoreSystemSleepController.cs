/*
 * Keeps one lazily created, process-wide sleep controller. Its sleep provider starts as a
 * SleepProvider and can be swapped at run time through SetProvider.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SuspendRestoreSystemSleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SuspendRestoreSystemSleepController).PrepareLogger();

    private static readonly Lazy<SuspendRestoreSystemSleepController> InstanceValue = new(() => new SuspendRestoreSystemSleepController());
    private ISleepProvider provider;

    private SuspendRestoreSystemSleepController()
    {
        Provider = new SleepProvider();
    }

    public static SuspendRestoreSystemSleepController Instance => InstanceValue.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    /// <summary>
    /// Rejects null, so Provider is never null after construction. The old and new providers are
    /// logged before the swap, and later reads of Provider return the new one.
    /// </summary>
    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new ArgumentNullException(nameof(newProvider));
        }

        Log.Info($"Changing sleep provider: {Provider} -> {newProvider}");
        Provider = newProvider;
    }
}
