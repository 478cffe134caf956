using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.Web.Shared.Scaffolding;

public static partial class WaitHandleExtensions
{
    /// <summary>
    /// Waits for the handle to be signalled.
    /// </summary>
    /// <param name="handle">The handle. Cannot be <c>null</c>.</param>
    /// <param name="millisecondsTimeout">The number of milliseconds to wait, or <see cref="Timeout.Infinite"/> (-1) to wait indefinitely.
    /// </param>
    /// <param name="cancellationToken">The cancellation token used to cancel the wait. If this token is already canceled, this method will first
    /// check whether the handle is signalled before returning the cancellation signal.
    /// </param>
    /// <returns>
    /// A task that is completed with result of <c>true</c> if the handle is signalled, or <c>false</c> if the timeout occurs.
    /// </returns>
    public static Task<bool> WaitOneAsync(this WaitHandle handle, int millisecondsTimeout, CancellationToken cancellationToken) => cancellationToken.DoAsyncWait(handle, millisecondsTimeout);


    /// <summary>
    /// Waits for the handle to be signalled.
    /// </summary>
    /// <param name="handle">The handle. Cannot be <c>null</c>.</param>
    /// <param name="timeout">The timeout value, or <c>null</c> to wait indefinitely.
    /// </param>
    /// <param name="cancellationToken">The cancellation token used to cancel the wait. If this token is already canceled, this method will first
    /// check whether the handle is signalled before returning the cancellation signal.
    /// </param>
    /// <returns>
    /// A task that is completed with result of <c>true</c> if the handle is signalled, or <c>false</c> if the timeout occurs.
    /// </returns>
    public static Task<bool> WaitOneAsync(this WaitHandle handle, TimeSpan timeout, CancellationToken cancellationToken) => handle.WaitOneAsync((int) timeout.TotalMilliseconds, cancellationToken);


    /// <summary>
    /// Waits for the handle to be signalled.
    /// </summary>
    /// <param name="handle">The handle. Cannot be <c>null</c>.</param>
    /// <param name="cancellationToken">The cancellation token used to cancel the wait. If this token is already canceled, this method will first
    /// check whether the handle is signalled before returning the cancellation signal.
    /// </param>
    /// <returns>
    /// A task that is completed with result of <c>true</c> if the handle is signalled, or <c>false</c> if the timeout occurs.
    /// </returns>
    public static Task<bool> WaitOneAsync(this WaitHandle handle, CancellationToken cancellationToken)
        => cancellationToken.DoAsyncWait(handle, Timeout.Infinite);
}
