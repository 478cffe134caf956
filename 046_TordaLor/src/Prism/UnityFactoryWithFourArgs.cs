/*
 * Builds T through the Unity container from four caller-supplied values. Each value is wrapped in
 * a DependencyOverride, so it replaces the container's own resolution for a dependency of that
 * parameter's type.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryWithFourArgs<T, TParam1, TParam2, TParam3, TParam4> : IFactory<T, TParam1, TParam2, TParam3, TParam4>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithFourArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(16938));
        this.container = container;
    }

    public T Create(TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4)
    {
        // The order in the array only mirrors the signature, because matching is by type.
        return container.Resolve<T>(new ResolverOverride[4]
        {
            new DependencyOverride<TParam1>(p1),
            new DependencyOverride<TParam2>(p2),
            new DependencyOverride<TParam3>(p3),
            new DependencyOverride<TParam4>(p4)
        });
    }
}
