using System;
using System.Reactive.Linq;
using System.Threading;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class GrpcStreamObservable<T>
    {
        private readonly IAsyncStreamReader<T> reader;
        private IObservable<T> observable;

        public GrpcStreamObservable(IAsyncStreamReader<T> reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// The stream can be read only once, so all subscriptions share one reading loop; it starts
        /// with the first subscription and stops when the last one is disposed.
        /// </summary>
        private IObservable<T> Observable => observable ??= System.Reactive.Linq.Observable
            .Create<T>(async (observer, cancellationToken) =>
            {
                while (await reader.MoveNext(cancellationToken))
                {
                    observer.OnNext(reader.Current);
                }

                observer.OnCompleted();
            })
            .Publish()
            .RefCount();
    }

    public partial class GrpcStreamSubscription<T>
    {
        private readonly CancellationTokenSource subscriptionCTS = new();

        public GrpcStreamSubscription(IObservable<T> source, IObserver<T> observer)
        {
            var subscription = source.Subscribe(observer);
            subscriptionCTS.Token.Register(subscription.Dispose);
        }
    }
}
