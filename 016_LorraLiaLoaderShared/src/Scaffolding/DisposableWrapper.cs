/*
 * Shuts the wrapper down on disposal by clearing Enabled and then cancelling its cancellation
 * token source.
 */
using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class DisposableWrapper<T> : IDisposable
    {
        public void Dispose()
        {
            Enabled = false;
            cancellationTokenSource.Cancel();
        }
    }
}
