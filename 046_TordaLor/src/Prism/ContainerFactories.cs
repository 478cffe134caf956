/*
 * Implements the generic factory interfaces by resolving T from a Unity container. Each call
 * argument is passed as a dependency override built by ToDependencyOverride. Named overloads
 * resolve the named registration of T instead of the default one. UnityFactory5 and UnityFactory6
 * implement only the unnamed factory interface.
 */
using TordaLor.Caching;
using Unity;

namespace TordaLor.Prism;

/// <summary>
/// Resolves T with one caller-supplied override. The same container is held and used for every
/// Create call on this instance.
/// </summary>
internal sealed class UnityFactory2<T, TP1> : IFactory<T, TP1>, INamedFactory<T, TP1>
{
    private readonly IUnityContainer container;

    public UnityFactory2(IUnityContainer container)
    {
        // The container is checked once at construction, so the Create methods use it without
        // further checks.
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    public T Create(TP1 parameter)
        => container.Resolve<T>(parameter.ToDependencyOverride());

    public T Create(string name, TP1 parameter)
        => container.Resolve<T>(name, parameter.ToDependencyOverride());
}

/// <summary>
/// Same pattern with two overrides, passed to Resolve in argument order.
/// </summary>
internal sealed class UnityFactory3<T, TP1, TP2> : IFactory<T, TP1, TP2>, INamedFactory<T, TP1, TP2>
{
    private readonly IUnityContainer container;

    public UnityFactory3(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    public T Create(TP1 parameter1, TP2 parameter2)
        => container.Resolve<T>(parameter1.ToDependencyOverride(), parameter2.ToDependencyOverride());

    public T Create(string name, TP1 parameter1, TP2 parameter2)
        => container.Resolve<T>(name, parameter1.ToDependencyOverride(), parameter2.ToDependencyOverride());
}

/// <summary>
/// Same pattern with three overrides, passed to Resolve in argument order.
/// </summary>
internal sealed class UnityFactory4<T, TP1, TP2, TP3> : IFactory<T, TP1, TP2, TP3>, INamedFactory<T, TP1, TP2, TP3>
{
    private readonly IUnityContainer container;

    public UnityFactory4(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    public T Create(TP1 parameter1, TP2 parameter2, TP3 parameter3)
        => container.Resolve<T>(parameter1.ToDependencyOverride(),
            parameter2.ToDependencyOverride(),
            parameter3.ToDependencyOverride());

    public T Create(string name, TP1 parameter1, TP2 parameter2, TP3 parameter3)
        => container.Resolve<T>(name,
            parameter1.ToDependencyOverride(),
            parameter2.ToDependencyOverride(),
            parameter3.ToDependencyOverride());
}

/// <summary>
/// Four overrides in argument order. Unlike the two- to four-type-parameter factories above, there
/// is no named Create here.
/// </summary>
internal sealed class UnityFactory5<T, TP1, TP2, TP3, TP4> : IFactory<T, TP1, TP2, TP3, TP4>
{
    private readonly IUnityContainer container;

    public UnityFactory5(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    public T Create(TP1 parameter1, TP2 parameter2, TP3 parameter3, TP4 parameter4)
        => container.Resolve<T>(parameter1.ToDependencyOverride(),
            parameter2.ToDependencyOverride(),
            parameter3.ToDependencyOverride(),
            parameter4.ToDependencyOverride());
}

/// <summary>
/// Five overrides in argument order. As with UnityFactory5, only unnamed resolution is offered.
/// </summary>
internal sealed class UnityFactory6<T, TP1, TP2, TP3, TP4, TP5> : IFactory<T, TP1, TP2, TP3, TP4, TP5>
{
    private readonly IUnityContainer container;

    public UnityFactory6(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    public T Create(TP1 parameter1, TP2 parameter2, TP3 parameter3, TP4 parameter4, TP5 parameter5)
        => container.Resolve<T>(parameter1.ToDependencyOverride(),
            parameter2.ToDependencyOverride(),
            parameter3.ToDependencyOverride(),
            parameter4.ToDependencyOverride(),
            parameter5.ToDependencyOverride());
}
