/*
 * Resolves T from a Unity container with no overrides, either from the default registration or by
 * name, and serves as the plain, named and caching-proxy factory for T.
 */
using TordaLor.Caching;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Prism;

internal sealed class UnityFactory<T> : INamedFactory<T>,
    Caching.ICachingProxyFactory<T>, IFactory<T>
{
    private readonly IUnityContainer container;

    public UnityFactory(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    public T Create()
    {
        return container.Resolve<T>();
    }

    public T Create(string name)
    {
        return container.Resolve<T>(name);
    }
}
