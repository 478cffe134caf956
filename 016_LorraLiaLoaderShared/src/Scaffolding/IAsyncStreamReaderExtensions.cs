/*
 * Adapts a gRPC stream reader to IObservable. AsObservable wraps the reader, and each Subscribe
 * call pairs that same reader with the new observer in a disposable subscription object.
 */
using System;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class IAsyncStreamReaderExtensions
{
    public static IObservable<T> AsObservable<T>(this IAsyncStreamReader<T> reader)
    {
        return new AsyncStreamReaderObservable<T>(reader);
    }
}

public class AsyncStreamReaderObservable<T> : IObservable<T>
{
    private readonly IAsyncStreamReader<T> reader;

    public AsyncStreamReaderObservable(IAsyncStreamReader<T> reader)
    {
        this.reader = reader;
    }

    public IDisposable Subscribe(IObserver<T> observer)
    {
        return new AsyncStreamReaderObserver<T>(reader, observer);
    }
}

public partial class AsyncStreamReaderObserver<T> : IDisposable
{
    /// <summary>
    /// Disposing only cancels disposeTokenSource; nothing here completes or notifies the observer.
    /// </summary>
    public void Dispose()
    {
        disposeTokenSource.Cancel();
    }
}
