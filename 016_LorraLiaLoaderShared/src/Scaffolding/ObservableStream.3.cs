/*
 * Wraps a gRPC stream reader behind IObservable<T>. Because the constructor is internal, instances
 * come from GrpcExtensions.AsObservable. Each Subscribe call returns a new Subscription that holds
 * the given observer.
 */
using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class ObservableStream<T> : IObservable<T>
    {
        private readonly IAsyncStreamReader<T> source;

        internal ObservableStream(IAsyncStreamReader<T> source)
        {
            this.source = source;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return new Subscription<T>(observer);
        }
    }

    public class Subscription<T> : IDisposable
    {
        private readonly IObserver<T> observer;

        internal Subscription(IObserver<T> observer)
        {
            this.observer = observer;
        }

        public void Dispose()
        {
        }
    }
}
