/*
 * Adapts a Unity container to typed factory interfaces taking one to five runtime arguments. Each
 * Create call resolves T from the container and passes every argument as a DependencyOverride.
 * Unity then uses the supplied value wherever it needs a dependency of that argument's type while
 * building T, instead of resolving one. The one-, two- and three-argument factories also accept a
 * registration name; the four- and five-argument ones offer only the unnamed form.
 */
using log4net;
using TordaLor.Logging;
using TordaLor.Caching;
using TordaLor.Scaffolding;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class ContainerFactoryWithArg1<T, TArg1> : IFactory<T, TArg1>, INamedFactory<T, TArg1>
{
    private readonly IUnityContainer container;

    public ContainerFactoryWithArg1(
        IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create(TArg1 arg1)
    {
        // Overrides match by type, not by parameter name or position. A constructor of T taking a
        // TArg1 receives arg1, and so does any deeper dependency of that type.
        return container.Resolve<T>(new DependencyOverride<TArg1>(arg1));
    }

    public T Create(string name, TArg1 arg1)
    {
        // name selects the registration T was registered under; the override behaves as in the
        // unnamed overload.
        return container.Resolve<T>(name, new DependencyOverride<TArg1>(arg1));
    }
}

internal sealed class ContainerFactoryWithArg2<T, TArg1, TArg2> : IFactory<T, TArg1, TArg2>, INamedFactory<T, TArg1, TArg2>
{
    private readonly IUnityContainer container;

    public ContainerFactoryWithArg2(
        IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create(TArg1 arg1, TArg2 arg2)
    {
        // When the argument types differ, each value goes to dependencies of its own type. If
        // TArg1 and TArg2 are the same type, both overrides target the same dependency and Unity
        // decides which value is used.
        return container.Resolve<T>(
            new DependencyOverride<TArg1>(arg1),
            new DependencyOverride<TArg2>(arg2));
    }

    public T Create(string name, TArg1 arg1, TArg2 arg2)
    {
        return container.Resolve<T>(name,
            new DependencyOverride<TArg1>(arg1),
            new DependencyOverride<TArg2>(arg2));
    }
}

internal sealed class ContainerFactoryWithArg3<T, TArg1, TArg2, TArg3> : IFactory<T, TArg1, TArg2, TArg3>, INamedFactory<T, TArg1, TArg2, TArg3>
{
    private readonly IUnityContainer container;

    public ContainerFactoryWithArg3(
        IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create(TArg1 arg1, TArg2 arg2, TArg3 arg3)
    {
        return container.Resolve<T>(
            new DependencyOverride<TArg1>(arg1),
            new DependencyOverride<TArg2>(arg2),
            new DependencyOverride<TArg3>(arg3));
    }

    public T Create(string name, TArg1 arg1, TArg2 arg2, TArg3 arg3)
    {
        return container.Resolve<T>(name,
            new DependencyOverride<TArg1>(arg1),
            new DependencyOverride<TArg2>(arg2),
            new DependencyOverride<TArg3>(arg3));
    }
}

internal sealed class ContainerFactoryWithArg4<T, TArg1, TArg2, TArg3, TArg4> : IFactory<T, TArg1, TArg2, TArg3, TArg4>
{
    private readonly IUnityContainer container;

    public ContainerFactoryWithArg4(
        IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
    {
        // Fresh overrides are built on every call, so arguments given to one Create never carry
        // over to the next.
        return container.Resolve<T>(
            new DependencyOverride<TArg1>(arg1),
            new DependencyOverride<TArg2>(arg2),
            new DependencyOverride<TArg3>(arg3),
            new DependencyOverride<TArg4>(arg4));
    }
}

internal sealed class ContainerFactoryWithArg5<T, TArg1, TArg2, TArg3, TArg4, TArg5> : IFactory<T, TArg1, TArg2, TArg3, TArg4, TArg5>
{
    private readonly IUnityContainer container;

    public ContainerFactoryWithArg5(
        IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public T Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
    {
        return container.Resolve<T>(
            new DependencyOverride<TArg1>(arg1),
            new DependencyOverride<TArg2>(arg2),
            new DependencyOverride<TArg3>(arg3),
            new DependencyOverride<TArg4>(arg4),
            new DependencyOverride<TArg5>(arg5));
    }
}
