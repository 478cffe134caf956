using System;
using Microsoft.JSInterop;

namespace BlazorReteJs.Collections
{
    /// <summary>
    /// Listens to a script observable as a whole: each subscription binds its own listener to the
    /// observable object itself (no stream name), since one listener holds only one observer.
    /// </summary>
    internal sealed class LoadingObservableListenerFacade<T> : IObservable<T>
    {
        private readonly IJSObjectReference _observableReference;

        public LoadingObservableListenerFacade(IJSRuntime jsRuntime, IJSObjectReference observableReference)
        {
            _observableReference = observableReference;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return ObservableListenerFacade<T>.Create(_observableReference, null).Subscribe(observer);
        }
    }
}
