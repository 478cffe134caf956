/*
 * Turns a gRPC async stream reader into an IObservable; each Subscribe pairs the observer with the
 * same reader inside a new DisposableWrapper.
 */
using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static partial class MetadataExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> reader)
        {
            return new StreamObservable<T>(reader);
        }
    }

    public partial class StreamObservable<T> : IObservable<T>
    {
        /// <summary>
        /// The returned wrapper is the subscription handle, and disposing it stops delivery to this
        /// observer.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> outputObserver)
        {
            return new DisposableWrapper<T>(outputObserver, reader);
        }
    }
}
