/*
 * Creates instances of T by resolving them from a Unity container on every Create call. The named
 * overload resolves the registration under that name.
 */
using TordaLor.Caching;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityResolveFactory<T> : 
    INamedFactory<T>, 
    ICachingProxyFactory<T>, 
    IFactory<T>
{
    private readonly IUnityContainer internalContainer;

    public UnityResolveFactory(IUnityContainer container)
    {
        // A null container is rejected here, not at the first Create.
        Guard.ArgumentNotNull(container, nameof(container));
        internalContainer = container;
    }

    public T Create()
    {
        return internalContainer.Resolve<T>();
    }

    public T Create(string name)
    {
        return internalContainer.Resolve<T>(name);
    }
}
