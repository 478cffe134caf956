/*
 * Runs a single request on demand through ProcessRequest, linking the caller's token to a source
 * held in a field so CancelRunning can cancel the request in flight. IsRunning is true for the
 * span of each call.
 */
using System.Threading;
using System.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

public partial class TimeSensitiveChannel<TRequest, TResponse> : DisposableReactiveObject
{
    private CancellationTokenSource activeRequestCancellation;

    public IFluentLog Log { get; }
    
    public bool IsTicking { get; set; }

    public TRequest DefaultRequest { get; set; }

    public TimeSensitiveChannelBackBufferPressureStrategy BackBufferPressureStrategy { get; set; }

    public bool IsRunning { get; private set; }

    public void CancelRunning()
    {
        // Does nothing when no request is in flight.
        activeRequestCancellation?.Cancel();
    }

    public async Task<TResponse> ProcessOnDemand(TRequest request, CancellationToken cancellationToken)
    {
        using var requestCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // Only the most recently started call is tracked, so CancelRunning reaches just that one.
        activeRequestCancellation = requestCancellation;
        IsRunning = true;
        try
        {
            return await ProcessRequest(request, requestCancellation.Token).ConfigureAwait(false);
        }
        finally
        {
            // Runs even when the request throws or is cancelled, so IsRunning and the field are
            // always reset.
            IsRunning = false;
            activeRequestCancellation = null;
        }
    }
}
