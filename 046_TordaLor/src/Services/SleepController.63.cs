/*
 * Holds the process-wide sleep provider behind a lazily created singleton. It starts with a
 * DefaultSleepProvider, and SetProvider swaps it after logging the old and new providers at info
 * level.
 */
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private ISleepProvider provider;
    private SleepController()
    {
        Provider = new DefaultSleepProvider();
    }

    private static readonly TordaLor.Logging.IFluentLog Log = TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(SleepController));

    /// <summary>
    /// Lazy in its default thread-safe mode builds the single instance on first access to Instance,
    /// even with concurrent callers.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new(() =>
    {
        return new SleepController();
    });

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider provider)
    {
        // Null is rejected before logging or assignment, so Provider never becomes null.
        if (provider == null)
        {
            throw new ArgumentNullException(StringResources.GetString(3763));
        }

        var fa = SleepController.Log;
        var handler = new DefaultInterpolatedStringHandler(29, 2);
        handler.AppendLiteral(StringResources.GetString(3732));
        handler.AppendFormatted<ISleepProvider>(Provider);
        handler.AppendLiteral(StringResources.GetString(3393));
        handler.AppendFormatted<ISleepProvider>(provider);
        fa.Info(handler.ToStringAndClear());
        Provider = provider;
    }
}
