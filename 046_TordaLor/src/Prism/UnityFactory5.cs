/*
 * Builds T through a Unity container and supplies five caller values as dependency overrides keyed
 * by type.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactory5<T, T1, T2, T3, T4, T5> : IFactory<T, T1, T2, T3, T4, T5> 
{
    private readonly IUnityContainer container;

    public UnityFactory5(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
            
        this.container = container;
    }

    public T Create(T1 param1, T2 param2, T3 param3, T4 param4, T5 param5)
    {
        // Overrides apply only to this resolution. Any other dependencies T needs are resolved
        // from the container as usual.
        return container.Resolve<T>(
            new DependencyOverride<T1>(param1),
            new DependencyOverride<T2>(param2),
            new DependencyOverride<T3>(param3),
            new DependencyOverride<T4>(param4),
            new DependencyOverride<T5>(param5));
    }
}
