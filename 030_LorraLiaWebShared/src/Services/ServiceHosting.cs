/*
 * Hosted service that only logs the generic type's name when the host starts and stops it, and
 * does no other work.
 */
using Microsoft.Extensions.Hosting;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.Web.Shared.Services;

public sealed class ServiceHosting<T> : DisposableReactiveObjectWithLogger, IHostedService
{
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        Log.Info($"{typeof(T).Name} started");
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        Log.Info($"{typeof(T).Name} stopped");
    }
}
