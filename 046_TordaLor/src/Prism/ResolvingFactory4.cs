/*
 * Builds TI from the Unity container, with the four arguments replacing the container's own values
 * for dependencies of types T1 to T4.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class ResolvingFactory4<TI, T1, T2, T3, T4> : IFactory<TI, T1, T2, T3, T4>
{
    private readonly IUnityContainer container;

    public ResolvingFactory4(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, "container");

        this.container = container;
    }

    public TI Create(T1 p1, T2 p2, T3 p3, T4 p4)
    {
        // Overrides match dependencies by type, so each argument fills any dependency of its
        // declared type.
        return container.Resolve<TI>(
            new DependencyOverride<T1>(p1),
            new DependencyOverride<T2>(p2),
            new DependencyOverride<T3>(p3),
            new DependencyOverride<T4>(p4));
    }
}
