using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Extension that exposes a gRPC stream reader as an IObservable.
    /// </summary>
    public static class GrpcExtensions
    {
        /// <summary>
        /// Returns a new StreamObservable on every call, and the reader argument is not passed to
        /// it.
        /// </summary>
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
        {
            return new StreamObservable<T>();
        }
    }

    /// <summary>
    /// Subscribe never calls the observer, so a subscriber gets no OnNext, OnError or OnCompleted.
    /// </summary>
    public class StreamObservable<T> : IObservable<T>
    {
        public IDisposable Subscribe(IObserver<T> observer)
        {
            return new DisposableResource<T>();
        }
    }

    /// <summary>
    /// Dispose has an empty body, so disposing it any number of times has no effect.
    /// </summary>
    public class DisposableResource<T> : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
