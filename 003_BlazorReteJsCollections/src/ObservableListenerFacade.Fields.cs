using System;
using System.Text.Json;
using Microsoft.JSInterop;

namespace BlazorReteJs.Collections
{
    public sealed partial class ObservableListenerFacade<T>
    {
        private readonly IJSObjectReference _objectReference;
        private readonly string _identifier;
        private IObserver<T> _valueObserver;
        private InitialValueCache _initialValueCache;

        private ObservableListenerFacade(IJSObjectReference objectReference, string identifier)
        {
            _objectReference = objectReference;
            _identifier = identifier;
        }

        /// <summary>
        /// Turns an error object handed over by the script side into an exception: its "message" property
        /// where it has one, else the error's own text.
        /// </summary>
        private static Exception extractError(JsonElement error)
        {
            var message = error.ValueKind == JsonValueKind.Object && error.TryGetProperty("message", out var messageElement)
                ? messageElement.ToString()
                : error.ToString();
            return new JSException(message);
        }

        internal sealed class InitialValueCache
        {
            public InitialValueCache(T value, Exception exception)
            {
                Value = value;
                Exception = exception;
            }

            public T Value { get; }

            public Exception Exception { get; }
        }
    }
}
