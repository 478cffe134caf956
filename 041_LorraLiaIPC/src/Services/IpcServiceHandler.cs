using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Reactive.Disposables;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.IPC.Services;

/// <summary>
/// Keeps one handler per method name and hands each request to the handler of its Method;
/// requests come in directly (Handle) or one per connection over a named pipe (ListenAsync).
/// </summary>
public sealed class IpcServiceHandler : DisposableReactiveObject, IIpcServiceHandler
{
    private static readonly IFluentLog Log = typeof(IpcServiceHandler).PrepareLogger();

    private readonly ConcurrentDictionary<string, IIpcMethodHandler> handlers = new();

    public IDisposable AddHandler(IIpcMethodHandler handler)
    {
        if (!handlers.TryAdd(handler.Method, handler))
        {
            throw new ArgumentException($"Method {handler.Method} already has a handler");
        }

        return Disposable.Create(() => handlers.TryRemove(new KeyValuePair<string, IIpcMethodHandler>(handler.Method, handler)));
    }

    public IDisposable AddHandler(string method, Action<IpcArguments> handler)
    {
        var methodHandler = new LambdaIpcMethodHandler(method, handler);
        return new CompositeDisposable(AddHandler(methodHandler), methodHandler);
    }

    public void Handle(IpcArguments arguments)
    {
        if (!handlers.TryGetValue(arguments.Method, out var handler))
        {
            throw new NotSupportedException($"No handler for method {arguments.Method}");
        }

        handler.Handle(arguments);
    }

    /// <summary>
    /// Serves the pipe until cancelled: each client writes one request (IpcArguments as JSON), which is handled here;
    /// one of a method without handler is logged and skipped.
    /// </summary>
    public async Task ListenAsync(string pipeName, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            await using var pipe = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            await pipe.WaitForConnectionAsync(cancellationToken);
            var arguments = await JsonSerializer.DeserializeAsync<IpcArguments>(pipe, cancellationToken: cancellationToken);
            try
            {
                Handle(arguments);
            }
            catch (NotSupportedException e)
            {
                // A request no handler knows is logged; the pipe stays served.
                Log.Warn($"Unhandled IPC request on {pipeName}: {e.Message}");
            }
        }
    }
}
