/*
 * Builds T through the Unity container from three caller-supplied values, each passed as a
 * dependency override keyed by its type. It can use the default registration of T or one chosen by
 * name.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryWithThreeArgs<T, TParam1, TParam2, TParam3> : IFactory<T, TParam1, TParam2, TParam3>, INamedFactory<T, TParam1, TParam2, TParam3>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithThreeArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(16957));
        this.container = container;
    }

    /// <summary>
    /// Default registration: p1, p2 and p3 replace whatever the container would resolve for
    /// dependencies of types TParam1, TParam2 and TParam3.
    /// </summary>
    public T Create(TParam1 p1, TParam2 p2, TParam3 p3)
    {
        return container.Resolve<T>(new ResolverOverride[3]
        {
            new DependencyOverride<TParam1>(p1),
            new DependencyOverride<TParam2>(p2),
            new DependencyOverride<TParam3>(p3)
        });
    }

    /// <summary>
    /// The same three overrides apply here, but resolution goes to the registration named id.
    /// </summary>
    public T Create(string id, TParam1 p1, TParam2 p2, TParam3 p3)
    {
        return container.Resolve<T>(id, new ResolverOverride[3]
        {
            new DependencyOverride<TParam1>(p1),
            new DependencyOverride<TParam2>(p2),
            new DependencyOverride<TParam3>(p3)
        });
    }
}
