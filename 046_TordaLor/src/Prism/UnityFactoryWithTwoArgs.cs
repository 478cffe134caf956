/*
 * Builds T through the Unity container from two caller-supplied values, each passed as a
 * dependency override matched by type. It can use either the default or a named registration of T.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryWithTwoArgs<T, TParam1, TParam2> : IFactory<T, TParam1, TParam2>, INamedFactory<T, TParam1, TParam2>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithTwoArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(16989));
        this.container = container;
    }

    public T Create(TParam1 p1, TParam2 p2)
    {
        return container.Resolve<T>(new ResolverOverride[2]
        {
            new DependencyOverride<TParam1>(p1),
            new DependencyOverride<TParam2>(p2)
        });
    }

    /// <summary>
    /// The id picks which registration of T is built; p1 and p2 override dependencies exactly as in
    /// the unnamed overload.
    /// </summary>
    public T Create(string id, TParam1 p1, TParam2 p2)
    {
        return container.Resolve<T>(id, new ResolverOverride[2]
        {
            new DependencyOverride<TParam1>(p1),
            new DependencyOverride<TParam2>(p2)
        });
    }
}
