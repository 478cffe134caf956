/*
 * Adapters that turn a Unity container into the program's factory interfaces. Each Create call
 * resolves T from the container. The variants that take arguments pass each argument as a
 * DependencyOverride keyed by its type, so a dependency of that type met while building T receives
 * the given value instead of a registered one. Overloads taking a name resolve the named
 * registration. The factories keep no state beyond the container, so each call yields whatever the
 * registration's lifetime gives.
 */
using TordaLor.Caching;
using Unity;
using Unity.Resolution;

// ReSharper disable once CheckNamespace
namespace TordaLor.Prism;

/// <summary>
/// Serves both the parameterless and the named factory contracts from one container; the container
/// is checked with Guard.ArgumentNotNull before it is kept.
/// </summary>
internal sealed class UnityFactory<T> : INamedFactory<T>, ICachingProxyFactory<T>, IFactory<T>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactory(IUnityContainer unityContainer)
    {
        Guard.ArgumentNotNull(unityContainer, nameof(unityContainer));
        this.unityContainer = unityContainer;
    }

    public T Create()
    {
        return unityContainer.Resolve<T>();
    }

    public T Create(string name)
    {
        // The name picks a named registration of T, so several registrations of the same type can
        // coexist.
        return unityContainer.Resolve<T>(name);
    }
}

internal sealed class UnityFactory1Arg<T, T1> : IFactory<T, T1>, INamedFactory<T, T1>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactory1Arg(IUnityContainer unityContainer)
    {
        Guard.ArgumentNotNull(unityContainer, nameof(unityContainer));
        this.unityContainer = unityContainer;
    }

    public T Create(T1 param1)
    {
        // Overrides match by type, not by parameter name: with T1 as string, each string
        // dependency Unity injects while building T receives param1.
        return unityContainer.Resolve<T>(new DependencyOverride<T1>(param1));
    }

    public T Create(string name, T1 param1)
    {
        return unityContainer.Resolve<T>(name, new DependencyOverride<T1>(param1));
    }
}

internal sealed class UnityFactory2Args<T, T1, T2> : IFactory<T, T1, T2>, INamedFactory<T, T1, T2>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactory2Args(IUnityContainer unityContainer)
    {
        Guard.ArgumentNotNull(unityContainer, nameof(unityContainer));
        this.unityContainer = unityContainer;
    }

    public T Create(T1 param1, T2 param2)
    {
        // Two overrides are passed, one per argument type, and each applies to dependencies of its
        // own type.
        return unityContainer.Resolve<T>(new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2));
    }

    public T Create(string name, T1 param1, T2 param2)
    {
        return unityContainer.Resolve<T>(name, new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2));
    }
}

internal sealed class UnityFactory3Args<T, T1, T2, T3> : IFactory<T, T1, T2, T3>, INamedFactory<T, T1, T2, T3>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactory3Args(IUnityContainer unityContainer)
    {
        Guard.ArgumentNotNull(unityContainer, nameof(unityContainer));
        this.unityContainer = unityContainer;
    }

    public T Create(T1 param1, T2 param2, T3 param3)
    {
        return unityContainer.Resolve<T>(new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2),
            new DependencyOverride<T3>(param3));
    }

    public T Create(string name, T1 param1, T2 param2, T3 param3)
    {
        return unityContainer.Resolve<T>(name, new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2),
            new DependencyOverride<T3>(param3));
    }
}

/// <summary>
/// Unlike the one- to three-argument factories, the four- and five-argument versions implement only
/// the unnamed contract, so they have no overload taking a name.
/// </summary>
internal sealed class UnityFactory4Args<T, T1, T2, T3, T4> : IFactory<T, T1, T2, T3, T4>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactory4Args(IUnityContainer unityContainer)
    {
        Guard.ArgumentNotNull(unityContainer, nameof(unityContainer));
        this.unityContainer = unityContainer;
    }


    public T Create(T1 param1, T2 param2, T3 param3, T4 param4)
    {
        return unityContainer.Resolve<T>(new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2),
            new DependencyOverride<T3>(param3), new DependencyOverride<T4>(param4));
    }
}

internal sealed class UnityFactory5Args<T, T1, T2, T3, T4, T5> : IFactory<T, T1, T2, T3, T4, T5>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactory5Args(IUnityContainer unityContainer)
    {
        Guard.ArgumentNotNull(unityContainer, nameof(unityContainer));
        this.unityContainer = unityContainer;
    }

    public T Create(T1 param1, T2 param2, T3 param3, T4 param4, T5 param5)
    {
        return unityContainer.Resolve<T>(new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2),
            new DependencyOverride<T3>(param3), new DependencyOverride<T4>(param4), new DependencyOverride<T5>(param5));
    }
}
