using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BlazorReteJs.Collections;
using Microsoft.JSInterop;
using Xunit;

namespace LorraLia.Tests.BlazorReteJsCollections
{
    public class ObservableListenerFacadeTests
    {
        [Fact]
        public void ForwardsScriptValuesAndErrorsOfTheNamedStream()
        {
            var script = new ScriptObject();
            var values = new List<int>();
            Exception error = null;

            ObservableListenerFacade<int>.Create(script, "nodes").Subscribe(values.Add, e => error = e);
            var (method, args) = script.Calls[0];
            var listener = (DotNetObjectReference<ObservableListenerFacade<int>>)args[1];
            listener.Value.OnNext(3);
            listener.Value.OnError(JsonDocument.Parse("{\"message\":\"lost\"}").RootElement);

            Assert.Equal(("subscribe", "nodes"), (method, (string)args[0]));
            Assert.Equal(new[] { 3 }, values);
            Assert.Equal("lost", error.Message);
            Assert.Equal("dispose", script.Calls[^1].Method);
        }

        [Fact]
        public void ListensToTheWholeObservableThroughItsOwnReference()
        {
            var script = new ScriptObject();
            var values = new List<int>();

            ObservableListenerFacade<int>.Create(new NoGlobals(), script).Subscribe(values.Add);
            var (method, args) = Assert.Single(script.Calls);
            ((DotNetObjectReference<ObservableListenerFacade<int>>)args[1]).Value.OnNext(5);

            Assert.Equal(("subscribe", null), (method, (string)args[0]));
            Assert.Equal(new[] { 5 }, values);
        }

        private sealed class NoGlobals : IJSRuntime
        {
            public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) => throw new NotSupportedException(identifier);

            public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args) => throw new NotSupportedException(identifier);
        }

        private sealed class ScriptObject : IJSObjectReference
        {
            public List<(string Method, object[] Args)> Calls { get; } = new();

            public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args)
            {
                Calls.Add((identifier, args));
                return new ValueTask<TValue>(default(TValue));
            }

            public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
                => InvokeAsync<TValue>(identifier, args);

            public ValueTask DisposeAsync() => ValueTask.CompletedTask;
        }
    }
}
