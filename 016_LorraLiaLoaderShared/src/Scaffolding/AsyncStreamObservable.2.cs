using System;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public class AsyncStreamObservable<T> : IObservable<T>
    {
        public IDisposable Subscribe(IObserver<T> observer)
        {
            return new AsyncStreamSubscription<T>();
        }
    }

    /// <summary>
    /// Dispose has an empty body, so calling it any number of times has no effect.
    /// </summary>
    public class AsyncStreamSubscription<T> : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
