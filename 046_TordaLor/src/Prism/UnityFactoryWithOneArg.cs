/*
 * Builds T through the Unity container with one caller-supplied value overriding the dependency of
 * type TParam1, from either the default or a named registration.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryWithOneArg<T, TParam1> : IFactory<T, TParam1>, INamedFactory<T, TParam1>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithOneArg(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(17005));
        this.container = container;
    }

    public T Create(TParam1 p1)
    {
        return container.Resolve<T>(new ResolverOverride[1]
        {
            new DependencyOverride<TParam1>(p1)
        });
    }

    /// <summary>
    /// The id picks the named registration of T, and the same single override is still applied to
    /// it.
    /// </summary>
    public T Create(string id, TParam1 p1)
    {
        return container.Resolve<T>(id, new ResolverOverride[1]
        {
            new DependencyOverride<TParam1>(p1)
        });
    }
}
