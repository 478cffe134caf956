namespace TordaLor.Scaffolding;

public static class SemaphoreSlimExtensions
{
    /// <summary>
    /// Waits for the semaphore; disposing the result releases it.
    /// </summary>
    public static async Task<IDisposable> RentAsync(this SemaphoreSlim semaphore, CancellationToken cancellationToken = default)
    {
        await semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        return System.Reactive.Disposables.Disposable.Create(() => semaphore.Release());
    }
}
