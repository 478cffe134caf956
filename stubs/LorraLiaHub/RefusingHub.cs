// Stand-in for the LorraLia hub (sign-in and licensing server), which is not rebuilt: it serves the hub's
// Authorization and Loader gRPC services at the hub address of the loader settings (PlusLoaderConfig, by default
// the local hub on this machine) and refuses every call as unauthenticated, so no sign-in and no licence passes.
using System;
using System.Threading.Tasks;
using Grpc.Core;
using Grpc.Core.Interceptors;
using LorraLia.Loader.Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace LorraLiaHub;

public sealed class RefusingHub : IAsyncDisposable
{
    private readonly WebApplication app;

    private RefusingHub(WebApplication app)
    {
        this.app = app;
    }

    /// <summary>
    /// Listens at the given http address (HTTP/2 without TLS, as the local hub is addressed).
    /// </summary>
    public static async Task<RefusingHub> StartAsync(string address)
    {
        var uri = new Uri(address);
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(options => options.ListenLocalhost(uri.Port, listen => listen.Protocols = HttpProtocols.Http2));
        builder.Services.AddGrpc(options => options.Interceptors.Add<RefuseAllInterceptor>());
        var app = builder.Build();
        app.MapGrpcService<AuthorizationService>();
        app.MapGrpcService<LoaderService>();
        await app.StartAsync();
        return new RefusingHub(app);
    }

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync();
        await app.DisposeAsync();
    }

    private sealed class AuthorizationService : Authorization.AuthorizationBase
    {
    }

    private sealed class LoaderService : Loader.LoaderBase
    {
    }

    /// <summary>
    /// Every call, whatever its credentials, is refused before it reaches a service.
    /// </summary>
    private sealed class RefuseAllInterceptor : Interceptor
    {
        private static RpcException Refusal(ServerCallContext context) =>
            new(new Status(StatusCode.Unauthenticated, $"{context.Method}: the hub refuses this sign-in"));

        public override Task<TResponse> UnaryServerHandler<TRequest, TResponse>(TRequest request, ServerCallContext context, UnaryServerMethod<TRequest, TResponse> continuation)
            => throw Refusal(context);

        public override Task ServerStreamingServerHandler<TRequest, TResponse>(TRequest request, IServerStreamWriter<TResponse> responseStream, ServerCallContext context, ServerStreamingServerMethod<TRequest, TResponse> continuation)
            => throw Refusal(context);
    }
}
