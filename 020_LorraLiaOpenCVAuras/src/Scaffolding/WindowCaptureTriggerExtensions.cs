/*
 * Provides a deprecated, awaitable way to get the next result from a window-capture trigger's
 * result stream.
 */
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Scaffolding;

public static class WindowCaptureTriggerExtensions
{
    [Obsolete("Replaced with RefreshAsync")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public static Task<TDetectionResult> FetchNextResult<TDetectionResult>(
        this IWindowCaptureTrigger<TDetectionResult> trigger, CancellationToken cancellationToken = default)
        where TDetectionResult : ICaptureTriggerDetectionResult
    {
        // Completes with the first element the stream emits after subscription. The task is
        // cancelled through cancellationToken and faults if the stream ends without emitting.
        return trigger.ResultStream.DistinctUntilChanged().FirstAsync().ToTask(cancellationToken);
    }
}
