/*
 * Builds objects through a Unity container while supplying caller-given values for some of their
 * dependencies. Each class holds the container passed to its constructor, and every Create call
 * resolves TObject with one DependencyOverride per argument, keyed by that argument's generic
 * type, so Unity injects the value wherever the build needs a dependency of that type. The one-,
 * two- and three-argument classes can also resolve a named registration. The four- and
 * five-argument classes resolve only the default registration.
 */
using TordaLor.Caching;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryOneParameter<TObject, TArg1> : IFactory<TObject, TArg1>, INamedFactory<TObject, TArg1>
{
    private readonly IUnityContainer container;

    public UnityFactoryOneParameter(IUnityContainer container)
    {
        // A null container is rejected here, at construction, rather than surfacing later as a
        // failure inside Create.
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public TObject Create(TArg1 arg)
    {
        // The override is matched by type, not by parameter name. For example, with TArg1 =
        // string, the value of arg is injected into any string dependency the resolve builds.
        return container.Resolve<TObject>(new DependencyOverride<TArg1>(arg));
    }

    public TObject Create(string name, TArg1 arg)
    {
        // The name selects a named registration of TObject, and the type-keyed override still
        // applies to it.
        return container.Resolve<TObject>(name, new DependencyOverride<TArg1>(arg));
    }
}

internal sealed class UnityFactoryTwoParameters<TObject, TArg1, TArg2> : IFactory<TObject, TArg1, TArg2>, INamedFactory<TObject, TArg1, TArg2>
{
    private readonly IUnityContainer container;

    public UnityFactoryTwoParameters(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public TObject Create(TArg1 arg1, TArg2 arg2)
    {
        // Arguments are told apart by their types alone, not by their position, because each
        // override matches on its generic type.
        return container.Resolve<TObject>(new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2));
    }

    public TObject Create(string name, TArg1 arg1, TArg2 arg2)
    {
        return container.Resolve<TObject>(name, new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2));
    }
}

internal sealed class UnityFactoryThreeParameters<TObject, TArg1, TArg2, TArg3> : IFactory<TObject, TArg1, TArg2, TArg3>, INamedFactory<TObject, TArg1, TArg2, TArg3>
{
    private readonly IUnityContainer container;

    public UnityFactoryThreeParameters(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public TObject Create(TArg1 arg1, TArg2 arg2, TArg3 arg3)
    {
        return container.Resolve<TObject>(new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3));
    }

    public TObject Create(string name, TArg1 arg1, TArg2 arg2, TArg3 arg3)
    {
        return container.Resolve<TObject>(name, new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3));
    }
}

internal sealed class UnityFactoryFourParameters<TObject, TArg1, TArg2, TArg3, TArg4> : IFactory<TObject, TArg1, TArg2, TArg3, TArg4>
{
    private readonly IUnityContainer container;

    public UnityFactoryFourParameters(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public TObject Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
    {
        // Same type-keyed overrides as the smaller factories, but there is no named overload, so
        // the default registration of TObject is always used.
        return container.Resolve<TObject>(new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3),
            new DependencyOverride<TArg4>(arg4));
    }
}

internal sealed class UnityFactoryFiveParameters<TObject, TArg1, TArg2, TArg3, TArg4, TArg5> : IFactory<TObject, TArg1, TArg2, TArg3, TArg4, TArg5>
{
    private readonly IUnityContainer container;

    public UnityFactoryFiveParameters(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        this.container = container;
    }

    public TObject Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
    {
        return container.Resolve<TObject>(new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3),
            new DependencyOverride<TArg4>(arg4), new DependencyOverride<TArg5>(arg5));
    }
}
