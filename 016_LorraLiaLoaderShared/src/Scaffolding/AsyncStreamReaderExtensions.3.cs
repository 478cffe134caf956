/*
 * Adds ToObservable, which wraps a gRPC stream reader with CancellationToken.None, so no outside
 * token can stop it.
 */
using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class AsyncStreamReaderExtensions
{
    public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
    {
        return new AsyncStreamObservable<T>(reader, default);
    }
}
