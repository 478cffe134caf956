using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Implements interoperability between IAsyncStreamReader from gRPC API and IObservable API.
    /// </summary>
    public partial class RxAsyncStreamReader<T> : IObservable<T>
    {
    }

    public partial class RxAsyncStreamReaderSubscription<T> : IDisposable
    {
    }
}
