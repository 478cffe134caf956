using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace BlazorReteJs.Collections
{
    /// <summary>
    /// Listens to a script observable as a whole: on subscription it first reads the observable's current
    /// value through the runtime ("BlazorReteJs.getObservableValue"), then subscribes to the observable itself
    /// (no stream name), so the subscriber starts from that value, or from the error of reading it.
    /// </summary>
    internal sealed class LoadingObservableListenerFacade<T> : IObservable<T>
    {
        private readonly IJSRuntime _jsRuntime;
        private readonly IJSObjectReference _observableReference;

        public LoadingObservableListenerFacade(IJSRuntime jsRuntime, IJSObjectReference observableReference)
        {
            _jsRuntime = jsRuntime;
            _observableReference = observableReference;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return Observable.FromAsync(LoadAsync).Concat().Subscribe(observer);
        }

        private async Task<IObservable<T>> LoadAsync()
        {
            ObservableListenerFacade<T>.InitialValueCache initialValue;
            try
            {
                var value = await _jsRuntime.InvokeAsync<T>("BlazorReteJs.getObservableValue", _observableReference);
                initialValue = new ObservableListenerFacade<T>.InitialValueCache(value, null);
            }
            catch (Exception e)
            {
                initialValue = new ObservableListenerFacade<T>.InitialValueCache(default, e);
            }

            return new ObservableListenerFacade<T>(_observableReference, null, initialValue);
        }
    }
}
