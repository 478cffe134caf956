using TordaLor.Caching;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

/// <summary>
/// Resolves T from the container on every call; no arguments are passed, so all of T's dependencies
/// must be registered.
/// </summary>
internal sealed class UnityResolveFactory<T> : 
    INamedFactory<T>, 
    ICachingProxyFactory<T>, 
    IFactory<T>
{
    private readonly IUnityContainer internalContainer;

    public UnityResolveFactory(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        internalContainer = container;
    }

    public T Create()
    {
        return internalContainer.Resolve<T>();
    }

    /// <summary>
    /// Resolves the registration under this name, which may differ from the unnamed one.
    /// </summary>
    public T Create(string name)
    {
        return internalContainer.Resolve<T>(name);
    }
}

/// <summary>
/// Each argument is supplied as a DependencyOverride keyed by its type, so it replaces any
/// container registration of TParam while building T.
/// </summary>
internal sealed class UnityFactory1Arg<T, TParam> : 
    IFactory<T, TParam>, 
    INamedFactory<T, TParam>
{
    private readonly IUnityContainer internalContainer;

    public UnityFactory1Arg(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        internalContainer = container;
    }

    public T Create(TParam arg1)
    {
        // Overrides match by type, not by position; T's constructor only needs some dependency of
        // type TParam.
        return internalContainer.Resolve<T>(new DependencyOverride<TParam>(arg1));
    }

    public T Create(string name, TParam arg1)
    {
        return internalContainer.Resolve<T>(name, new DependencyOverride<TParam>(arg1));
    }
}

internal sealed class UnityFactory2Args<T, TParam1, TParam2> :
    IFactory<T, TParam1, TParam2>, 
    INamedFactory<T, TParam1, TParam2>
{
    private readonly IUnityContainer internalContainer;

    public UnityFactory2Args(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        internalContainer = container;
    }

    /// <summary>
    /// If TParam1 and TParam2 are the same type, both overrides target that one type and the two
    /// values cannot be told apart by position, so such pairs should not share a type.
    /// </summary>
    public T Create(TParam1 arg1, TParam2 arg2)
    {
        return internalContainer.Resolve<T>(
            new DependencyOverride<TParam1>(arg1),
            new DependencyOverride<TParam2>(arg2));
    }

    public T Create(string name, TParam1 arg1, TParam2 arg2)
    {
        return internalContainer.Resolve<T>(name,
            new DependencyOverride<TParam1>(arg1),
            new DependencyOverride<TParam2>(arg2));
    }
}

internal sealed class UnityFactory3Args<T, TParam1, TParam2, TParam3> : 
    IFactory<T, TParam1, TParam2, TParam3>, 
    INamedFactory<T, TParam1, TParam2, TParam3>
{
    private readonly IUnityContainer internalContainer;

    public UnityFactory3Args(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        internalContainer = container;
    }

    public T Create(TParam1 arg1, TParam2 arg2, TParam3 arg3)
    {
        return internalContainer.Resolve<T>(
            new DependencyOverride<TParam1>(arg1),
            new DependencyOverride<TParam2>(arg2),
            new DependencyOverride<TParam3>(arg3));
    }

    public T Create(string name, TParam1 arg1, TParam2 arg2, TParam3 arg3)
    {
        return internalContainer.Resolve<T>(name,
            new DependencyOverride<TParam1>(arg1),
            new DependencyOverride<TParam2>(arg2),
            new DependencyOverride<TParam3>(arg3));
    }
}

/// <summary>
/// The four- and five-argument factories offer no named overload, unlike the smaller ones.
/// </summary>
internal sealed class UnityFactory4Args<T, TParam1, TParam2, TParam3, TParam4> : 
    IFactory<T, TParam1, TParam2, TParam3, TParam4>
{
    private readonly IUnityContainer internalContainer;

    public UnityFactory4Args(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        internalContainer = container;
    }

    public T Create(TParam1 arg1, TParam2 arg2, TParam3 arg3, TParam4 arg4)
    {
        return internalContainer.Resolve<T>(
            new DependencyOverride<TParam1>(arg1),
            new DependencyOverride<TParam2>(arg2),
            new DependencyOverride<TParam3>(arg3),
            new DependencyOverride<TParam4>(arg4));
    }
}

internal sealed class UnityFactory5Args<T, TParam1, TParam2, TParam3, TParam4, TParam5> : 
    IFactory<T, TParam1, TParam2, TParam3, TParam4, TParam5>
{
    private readonly IUnityContainer internalContainer;

    public UnityFactory5Args(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        internalContainer = container;
    }

    public T Create(TParam1 arg1, TParam2 arg2, TParam3 arg3, TParam4 arg4, TParam5 arg5)
    {
        // Same type-keyed override rule as the smaller factories: distinct parameter types are
        // required for each argument to reach its intended dependency.
        return internalContainer.Resolve<T>(
            new DependencyOverride<TParam1>(arg1),
            new DependencyOverride<TParam2>(arg2),
            new DependencyOverride<TParam3>(arg3),
            new DependencyOverride<TParam4>(arg4),
            new DependencyOverride<TParam5>(arg5));
    }
}
