/*
 * Resolves instances of T from a Unity container on each call. The parameterless overload uses the
 * default registration, and the named overload uses the registration stored under that name.
 */
using TordaLor.Caching;
using Unity;
using Unity.Resolution;
#nullable enable
namespace TordaLor.Prism;

internal sealed class UnityFactory<T> : INamedFactory<T>, ICachingProxyFactory<T>, IFactory<T>
{
    private readonly IUnityContainer container;

    public UnityFactory(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(2016));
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
