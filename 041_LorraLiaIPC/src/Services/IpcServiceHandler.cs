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
    /// one of a method without handler is logged and skipped. The next instance of the pipe listens before the
    /// connected one closes, so a client that connects meanwhile is not lost.
    /// </summary>
    public async Task ListenAsync(string pipeName, CancellationToken cancellationToken)
    {
        var next = new NamedPipeServerStream(pipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        using var listening = Disposable.Create(() => next.Dispose());
        while (!cancellationToken.IsCancellationRequested)
        {
            await next.WaitForConnectionAsync(cancellationToken);
            await using var pipe = next;
            next = new NamedPipeServerStream(pipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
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
