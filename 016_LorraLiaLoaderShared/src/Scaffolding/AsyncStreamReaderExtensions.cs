/*
 * Turns a gRPC stream reader into an observable: each Subscribe returns a handle given a delegate
 * that runs RunStreamReceiver for that observer.
 */
using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding;

public partial class AsyncStreamObservable<T> : IObservable<T> {
    public IDisposable Subscribe(IObserver<T> observer) {
        return new SubscriptionHandle<T>(cts => RunStreamReceiver(observer, cts));
    }
}

public partial class SubscriptionHandle<T> : IDisposable {
}
