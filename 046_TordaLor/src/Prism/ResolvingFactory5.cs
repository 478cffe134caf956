/*
 * Builds TI from the Unity container, with the five arguments supplied as values for dependencies
 * of types T1 to T5.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class ResolvingFactory5<TI, T1, T2, T3, T4, T5> : IFactory<TI, T1, T2, T3, T4, T5>
{
    private readonly IUnityContainer container;

    public ResolvingFactory5(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, "container");

        this.container = container;
    }

    public TI Create(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5)
    {
        // Each override matches dependencies by declared type, not by parameter name or position
        // in TI's constructor.
        return container.Resolve<TI>(new DependencyOverride<T1>(p1),
            new DependencyOverride<T2>(p2),
            new DependencyOverride<T3>(p3),
            new DependencyOverride<T4>(p4),
            new DependencyOverride<T5>(p5));
    }
}
