using System;
using Grpc.Core;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

/// <summary>
/// Extension entry point that exposes a gRPC server stream reader as an observable sequence.
/// </summary>
public static class GrpcExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
    {
        return new AsyncStreamObservable<T>();
    }
}

public class AsyncStreamObservable<T> : IObservable<T>
{
    public IDisposable Subscribe(IObserver<T> observer)
    {
        return null;
    }
}

public class ScopeDisposable<T> : IDisposable
{
    public void Dispose()
    {
    }
}
