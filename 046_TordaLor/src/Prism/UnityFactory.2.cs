/*
 * Resolves T from the Unity container, either through its default registration or through a
 * registration picked by name, and passes no constructor overrides.
 */
using TordaLor.Caching;
using Unity;

namespace TordaLor.Prism;

internal sealed class UnityFactory<T> : INamedFactory<T>, ICachingProxyFactory<T>, IFactory<T>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactory(IUnityContainer container)
    {
        // A null container is rejected here, so the failure does not wait until the first Create
        // call.
        Guard.ArgumentNotNull(container, nameof(container));
        unityContainer = container;
    }

    public T Create() => unityContainer.Resolve<T>();

    public T Create(string name) => unityContainer.Resolve<T>(name);
}
