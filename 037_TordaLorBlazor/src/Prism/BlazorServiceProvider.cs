using System;
using Microsoft.Extensions.DependencyInjection;
using Unity;

namespace TordaLor.Blazor.Prism;

/// <summary>
/// The services of the Blazor components: those of the service collection (BlazorServiceCollection.Instance: the
/// web view's, AntDesign's) first, then the Unity container's.
/// </summary>
public sealed class BlazorServiceProvider : IServiceProvider, IDisposable
{
    private readonly ServiceProvider collectionProvider;
    private readonly IUnityContainer container;

    public BlazorServiceProvider(IServiceCollection services, IUnityContainer container)
    {
        collectionProvider = services.BuildServiceProvider();
        this.container = container;
    }

    public object GetService(Type serviceType)
    {
        if (serviceType == typeof(IServiceProvider))
        {
            return this;
        }

        var service = collectionProvider.GetService(serviceType);
        if (service != null)
        {
            return service;
        }

        // A closed generic service (IConfigProvider<T>) is registered through its open form.
        return container.IsRegistered(serviceType) || IsOwnClass(serviceType) ||
               serviceType.IsGenericType && container.IsRegistered(serviceType.GetGenericTypeDefinition())
            ? container.Resolve(serviceType)
            : null;
    }

    /// <summary>
    /// A class the container builds without a registration (a view model); the framework's own classes that the
    /// renderer asks for are left to the collection.
    /// </summary>
    private static bool IsOwnClass(Type type)
    {
        var assemblyName = type.Assembly.GetName().Name ?? string.Empty;
        return type is { IsClass: true, IsAbstract: false, ContainsGenericParameters: false } &&
               !assemblyName.StartsWith("System", StringComparison.Ordinal) &&
               !assemblyName.StartsWith("Microsoft", StringComparison.Ordinal);
    }

    public void Dispose()
    {
        collectionProvider.Dispose();
    }
}
