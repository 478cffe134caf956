using TordaLor.Caching;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

/// <summary>
/// Each Create goes to the container. Whether a new instance is built depends on the lifetime of
/// the registration.
/// </summary>
internal sealed class UnityFactory<TResult> : INamedFactory<TResult>, ICachingProxyFactory<TResult>, IFactory<TResult>
{
    private readonly IUnityContainer container;

    public UnityFactory(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create()
    {
        return container.Resolve<TResult>();
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(string name)
    {
        // The name selects a named registration of TResult.
        return container.Resolve<TResult>(name);
    }
}

/// <summary>
/// Each argument is supplied as a DependencyOverride. It replaces any dependency of that type while
/// the container builds the object, not just a constructor parameter at a fixed position.
/// </summary>
internal sealed class UnityFactoryWithArg<TResult, TArg1> : IFactory<TResult, TArg1>, INamedFactory<TResult, TArg1>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithArg(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(TArg1 arg1)
    {
        // An argument of a type the object graph never asks for is silently unused.
        return container.Resolve<TResult>(new ResolverOverride[]
        {
            new DependencyOverride<TArg1>(arg1)
        });
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(string name, TArg1 arg1)
    {
        return container.Resolve<TResult>(name, new ResolverOverride[]
        {
            new DependencyOverride<TArg1>(arg1)
        });
    }
}

/// <summary>
/// Overrides are matched by type, not by position. If two type arguments are the same type, their
/// values target the same dependency.
/// </summary>
internal sealed class UnityFactoryWithTwoArgs<TResult, TArg1, TArg2> : IFactory<TResult, TArg1, TArg2>, INamedFactory<TResult, TArg1, TArg2>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithTwoArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(TArg1 arg1, TArg2 arg2)
    {
        return container.Resolve<TResult>(new ResolverOverride[]
        {
            new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2)
        });
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(string name, TArg1 arg1, TArg2 arg2)
    {
        return container.Resolve<TResult>(name, new ResolverOverride[]
        {
            new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2)
        });
    }
}

internal sealed class UnityFactoryWithThreeArgs<TResult, TArg1, TArg2, TArg3> : IFactory<TResult, TArg1, TArg2, TArg3>,
    INamedFactory<TResult, TArg1, TArg2, TArg3>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithThreeArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(TArg1 arg1, TArg2 arg2, TArg3 arg3)
    {
        return container.Resolve<TResult>(new ResolverOverride[]
        {
            new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3)
        });
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(string name, TArg1 arg1, TArg2 arg2, TArg3 arg3)
    {
        return container.Resolve<TResult>(name, new ResolverOverride[]
        {
            new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3)
        });
    }
}

/// <summary>
/// There is no named overload here, so only the default registration of TResult can be resolved.
/// </summary>
internal sealed class UnityFactoryWithFourArgs<TResult, TArg1, TArg2, TArg3, TArg4> : IFactory<TResult, TArg1, TArg2, TArg3, TArg4>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithFourArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
    {
        return container.Resolve<TResult>(new ResolverOverride[]
        {
            new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3),
            new DependencyOverride<TArg4>(arg4)
        });
    }
}

/// <summary>
/// Same as the four-argument factory: only the default registration, with overrides matched by
/// type.
/// </summary>
internal sealed class UnityFactoryWithFiveArgs<TResult, TArg1, TArg2, TArg3, TArg4, TArg5> : IFactory<TResult, TArg1, TArg2, TArg3, TArg4, TArg5>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithFiveArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
    {
        return container.Resolve<TResult>(new ResolverOverride[]
        {
            new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3),
            new DependencyOverride<TArg4>(arg4), new DependencyOverride<TArg5>(arg5)
        });
    }
}
