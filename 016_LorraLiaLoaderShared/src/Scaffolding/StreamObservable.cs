/*
 * StreamObservable is declared as a partial IObservable implementation, and the public Dispose of
 * DisposableHandle forwards to a Dispose(bool) overload, passing true.
 */
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Grpc.Core;
using TordaLor;

namespace LorraLia.Loader.Shared.Scaffolding;

public partial class StreamObservable<T> : IObservable<T>
{
}

public partial class DisposableHandle<T> : IDisposable
{
    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
    }
}
