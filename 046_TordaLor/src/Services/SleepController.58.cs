/*
 * Keeps one process-wide ISleepProvider behind a lazily created singleton. It starts as
 * DefaultSleepProvider, and SetProvider swaps it after rejecting null and logging the old and new
 * provider at Info level.
 */
using System;
using System.Runtime.CompilerServices;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    private static readonly Lazy<SleepController> InstanceSupplier = new(() => new SleepController());
    public ISleepProvider Provider { get; private set; }

    public static SleepController Instance => InstanceSupplier.Value;

    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(34683));
        }

        IFluentLog Log = SleepController.Log;
        DefaultInterpolatedStringHandler messageBuilder =
            new DefaultInterpolatedStringHandler(29, 2);
        messageBuilder.AppendLiteral(ResourceStrings.GetString(34880));
        messageBuilder.AppendFormatted(Provider);
        messageBuilder.AppendLiteral(ResourceStrings.GetString(35740));
        messageBuilder.AppendFormatted(provider);
        Log.Info(messageBuilder.ToStringAndClear());
        // The swap follows the log call so that the message can still show the outgoing provider.
        // Only the constructor and this line write the property.
        Provider = provider;
    }
}
