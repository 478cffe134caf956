/*
 * Bridges a JavaScript observable to a .NET IObservable: Subscribe passes the JS object a
 * DotNetObjectReference to this instance, and JS then calls OnNext, OnError and OnCompleted, which
 * forward to the stored observer. A cached initial value or error, when set, is delivered first.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace BlazorReteJs.Collections
{
    public sealed partial class ObservableListenerFacade<T> : IObservable<T>
    {
        public static IObservable<T> Create(IJSObjectReference objectReference, string identifier) =>
            new ObservableListenerFacade<T>(objectReference, identifier);

        public static IObservable<T> Create(IJSRuntime jsRuntime, IJSObjectReference observableReference) =>
            new LoadingObservableListenerFacade<T>(jsRuntime, observableReference);

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // Only one observer is held, so a later Subscribe replaces the target of all
            // callbacks.
            _valueObserver = observer ?? throw new ArgumentNullException(nameof(observer));

            if (_initialValueCache is not null)
            {
                if (_initialValueCache.Exception is not null)
                {
                    observer.OnError(_initialValueCache.Exception);
                    // Returns before subscribing in JS, so nothing follows a cached error.
                    return Disposable.Empty;
                }

                if (_initialValueCache.Value is T initialValue)
                {
                    observer.OnNext(initialValue);
                }

                // Cleared so a later Subscribe does not replay it.
                _initialValueCache = null;
            }

            // Not awaited here; disposal awaits this task so it can unsubscribe even if the JS
            // subscription finishes after Subscribe returns.
            var subscriptionTask = _objectReference.InvokeAsync<IJSObjectReference>(
                "subscribe", _identifier, DotNetObjectReference.Create(this)
            );

            async ValueTask UnsubscribeAsync()
            {
                var subscription = await subscriptionTask;
                await subscription.InvokeVoidAsync("unsubscribe");
                await subscription.DisposeAsync();
            }

            return Disposable.Create(async () => await UnsubscribeAsync());
        }

        [JSInvokable]
        public void OnNext(T value)
        {
            _valueObserver.OnNext(value);
        }

        [JSInvokable]
        public void OnError(object error)
        {
            // JSON payloads and CaughtJSException messages go through extractError; other
            // non-exception values become an Exception with their ToString text.
            var exception = error is JsonElement jsonError
                ? extractError(jsonError)
                : error is CaughtJSException caughtJSException
                    ? extractError(caughtJSException.MessageObject)
                    : error as Exception ?? new Exception(error.ToString());

            _valueObserver.OnError(exception);

            _objectReference.InvokeVoidAsync("dispose");
        }

        [JSInvokable]
        public void OnCompleted()
        {
            _valueObserver.OnCompleted();

            _objectReference.InvokeVoidAsync("dispose");
        }
    }
}
