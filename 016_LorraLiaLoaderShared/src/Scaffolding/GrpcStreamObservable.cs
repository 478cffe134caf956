/*
 * Each Subscribe call builds a new GrpcStreamSubscription from Observable and the observer; a null
 * observer throws at once.
 */
using System;
using Grpc.Core;
using JetBrains.Annotations;
using TordaLor;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class GrpcStreamObservable<T> : IObservable<T>
    {
        public IDisposable Subscribe([NotNull] IObserver<T> observer)
        {
            if (observer == null)
            {
                throw new ArgumentNullException(nameof(observer));
            }

            return new GrpcStreamSubscription<T>(Observable, observer);
        }
    }
}
