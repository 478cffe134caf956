using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Unity;

namespace LorraLia.FileNexus.Scaffolding;

public static class BinaryResourceContainerExtensions
{
    /// <summary>
    /// Runs the initializer when the host starts, against a realm container made as a child of the
    /// application container; what it returns is disposed when the host stops.
    /// </summary>
    public static IServiceCollection AddBinaryResourceContainer(this IServiceCollection services, Func<IUnityContainer, IDisposable> initializer)
    {
        ArgumentNullException.ThrowIfNull(initializer);
        services.AddSingleton(new BinaryResourceContainerInitializer(initializer));
        if (services.All(x => x.ImplementationType != typeof(BinaryResourceContainerHost)))
        {
            services.AddHostedService<BinaryResourceContainerHost>();
        }

        return services;
    }
}

public sealed record BinaryResourceContainerInitializer(Func<IUnityContainer, IDisposable> Initialize);

internal sealed class BinaryResourceContainerHost : IHostedService
{
    private readonly IUnityContainer container;
    private readonly IReadOnlyList<BinaryResourceContainerInitializer> initializers;
    private readonly Stack<IDisposable> anchors = new();

    public BinaryResourceContainerHost(IUnityContainer container, IEnumerable<BinaryResourceContainerInitializer> initializers)
    {
        this.container = container;
        this.initializers = initializers.ToArray();
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        var realmContainer = container.CreateChildContainer();
        anchors.Push(realmContainer);
        foreach (var initializer in initializers)
        {
            anchors.Push(initializer.Initialize(realmContainer));
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Undoes the initializers in reverse order and disposes the realm container last, since
    /// unregistration may still resolve from it.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken)
    {
        while (anchors.TryPop(out var anchor))
        {
            anchor?.Dispose();
        }

        return Task.CompletedTask;
    }
}
