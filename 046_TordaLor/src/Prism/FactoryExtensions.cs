/*
 * Generic factories that build a T from a Unity container. They pass the three, four or five
 * Create arguments as dependency overrides, so these values are injected into T in place of
 * container registrations. Each factory holds only the container it was given.
 */
using System.Reactive;
using System.Runtime.CompilerServices;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactory3<T, TA, TB, TC> : IFactory<T, TA, TB, TC>, INamedFactory<T, TA, TB, TC>
{
    private readonly IUnityContainer container;

    public UnityFactory3(IUnityContainer container)
    {
        // A null container is rejected at construction rather than at the first Create call.
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    public T Create(TA item1, TB item2, TC item3)
    {
        // Overrides match by parameter type, not position. Each call resolves again, so T's
        // registered lifetime decides whether the instance is new.
        return container.Resolve<T>(new DependencyOverride<TA>(item1), new DependencyOverride<TB>(item2), new DependencyOverride<TC>(item3));
    }

    public T Create(string name, TA item1, TB item2, TC item3)
    {
        // Resolves the registration with this name, using the same three overrides.
        return container.Resolve<T>(name, new DependencyOverride<TA>(item1), new DependencyOverride<TB>(item2), new DependencyOverride<TC>(item3));
    }
}

internal sealed class UnityFactory4<T, TA, TB, TC, TD> : IFactory<T, TA, TB, TC, TD>
{
    private readonly IUnityContainer container;

    public UnityFactory4(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }
        
    public T Create(TA item1, TB item2, TC item3, TD item4)
    {
        // Same pattern with four overrides; this factory has no named overload.
        return container.Resolve<T>(new DependencyOverride<TA>(item1), new DependencyOverride<TB>(item2), new DependencyOverride<TC>(item3), new DependencyOverride<TD>(item4));
    }
}

internal sealed class UnityFactory5<T, TA, TB, TC, TD, TE> : IFactory<T, TA, TB, TC, TD, TE>
{
    private readonly IUnityContainer container;

    public UnityFactory5(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }
        
    public T Create(TA item1, TB item2, TC item3, TD item4, TE item5)
    {
        // Five overrides, one per argument type, with no named overload.
        return container.Resolve<T>(new DependencyOverride<TA>(item1), new DependencyOverride<TB>(item2), new DependencyOverride<TC>(item3), new DependencyOverride<TD>(item4), new DependencyOverride<TE>(item5));
    }
}
