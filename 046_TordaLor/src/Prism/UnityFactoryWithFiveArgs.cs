/*
 * Builds T through the Unity container from five caller-supplied values. Each value is passed as a
 * dependency override, so the container uses it for a matching dependency instead of resolving one
 * itself.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryWithFiveArgs<T, TParam1, TParam2, TParam3, TParam4, TParam5> : IFactory<T, TParam1, TParam2, TParam3, TParam4, TParam5>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithFiveArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(17940));
        this.container = container;
    }

    public T Create(TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TParam5 p5)
    {
        // The overrides are keyed by their type parameters, not by their position in the array. If
        // two TParam types are the same, the container cannot tell their values apart.
        return container.Resolve<T>(new ResolverOverride[5]
        {
            new DependencyOverride<TParam1>(p1),
            new DependencyOverride<TParam2>(p2),
            new DependencyOverride<TParam3>(p3),
            new DependencyOverride<TParam4>(p4),
            new DependencyOverride<TParam5>(p5)
        });
    }
}
