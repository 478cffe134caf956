/*
 * Produces T instances from the Unity container, resolving either the default registration or the
 * one registered under a given name. Each call is a fresh Resolve, so the instance's lifetime
 * follows how T was registered.
 */
using TordaLor.Caching;
using Unity;

namespace TordaLor.Prism;

internal sealed class UnityFactory<T> : INamedFactory<T>, ICachingProxyFactory<T>, IFactory<T>
{
    private readonly IUnityContainer container;

    public UnityFactory(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, StringDecryptor.GetTableString(17017));
        this.container = container;
    }

    public T Create()
    {
        return container.Resolve<T>();
    }

    public T Create(string id)
    {
        return container.Resolve<T>(id);
    }
}
