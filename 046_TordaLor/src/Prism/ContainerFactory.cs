/*
 * Implements the factory interfaces by resolving T from a Unity container, one class per number of
 * constructor arguments, from none up to five. Each argument is passed as a DependencyOverride,
 * which Unity matches by type, not by position or parameter name. Named overloads resolve the
 * registration under that name. Only the forms with up to three arguments offer named creation.
 */
using TordaLor.Caching;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

/// <summary>
/// Serves the plain, named and caching-proxy factory interfaces with the same two methods, so each
/// call resolves from the container.
/// </summary>
internal sealed class ContainerFactory<T> : INamedFactory<T>, ICachingProxyFactory<T>, IFactory<T>
{
    private readonly IUnityContainer container;

    public ContainerFactory(IUnityContainer container)
    {
        // Checked once here so the Create methods can use the container without null checks.
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create()
    {
        // Unity decides per call whether a new instance or a shared one comes back, based on how T
        // was registered.
        return container.Resolve<T>();
    }

    public T Create(string name)
    {
        // Resolves the registration under name rather than the default one.
        return container.Resolve<T>(name);
    }
}

internal sealed class ContainerFactory<T, TParam> : IFactory<T, TParam>, INamedFactory<T, TParam>
{
    private readonly IUnityContainer container;

    public ContainerFactory(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create(TParam param)
    {
        // The override applies to any dependency of type TParam in the object graph built for T,
        // not just T's own constructor.
        return container.Resolve<T>(new DependencyOverride<TParam>(param));
    }

    public T Create(string name, TParam param)
    {
        return container.Resolve<T>(name, new DependencyOverride<TParam>(param));
    }
}

internal sealed class ContainerFactory<T, TParam1, TParam2> : IFactory<T, TParam1, TParam2>, INamedFactory<T, TParam1, TParam2>
{
    private readonly IUnityContainer container;

    public ContainerFactory(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create(TParam1 param1, TParam2 param2)
    {
        // Overrides are keyed by type, so if TParam1 and TParam2 are the same type the two values
        // are not told apart by their order.
        return container.Resolve<T>(
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2));
    }

    public T Create(string name, TParam1 param1, TParam2 param2)
    {
        return container.Resolve<T>(
            name,
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2));
    }
}

/// <summary>
/// Same pattern with three overrides; this is the largest form that also has named creation.
/// </summary>
internal sealed class ContainerFactory<T, TParam1, TParam2, TParam3> : IFactory<T, TParam1, TParam2, TParam3>, INamedFactory<T, TParam1, TParam2, TParam3>
{
    private readonly IUnityContainer container;

    public ContainerFactory(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create(TParam1 param1, TParam2 param2, TParam3 param3)
    {
        return container.Resolve<T>(
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2),
            new DependencyOverride<TParam3>(param3));
    }

    public T Create(string name, TParam1 param1, TParam2 param2, TParam3 param3)
    {
        return container.Resolve<T>(
            name,
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2),
            new DependencyOverride<TParam3>(param3));
    }
}

/// <summary>
/// Offers only unnamed creation; there is no named overload for four arguments.
/// </summary>
internal sealed class ContainerFactory<T, TParam1, TParam2, TParam3, TParam4> : IFactory<T, TParam1, TParam2, TParam3, TParam4>
{
    private readonly IUnityContainer container;

    public ContainerFactory(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4)
    {
        return container.Resolve<T>(
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2),
            new DependencyOverride<TParam3>(param3),
            new DependencyOverride<TParam4>(param4));
    }
}

/// <summary>
/// Five-argument form, also unnamed only.
/// </summary>
internal sealed class ContainerFactory<T, TParam1, TParam2, TParam3, TParam4, TParam5> : IFactory<T, TParam1, TParam2, TParam3, TParam4, TParam5>
{
    private readonly IUnityContainer container;

    public ContainerFactory(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5)
    {
        return container.Resolve<T>(
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2),
            new DependencyOverride<TParam3>(param3),
            new DependencyOverride<TParam4>(param4),
            new DependencyOverride<TParam5>(param5));
    }
}
