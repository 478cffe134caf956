/*
 * Resolves T from a Unity container, passing three caller values as dependency overrides that
 * stand in for those types while T is built. A second overload resolves a named registration
 * instead of the default one.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactory3<T, T1, T2, T3> : IFactory<T, T1, T2, T3>, INamedFactory<T, T1, T2, T3>
{
    private readonly IUnityContainer container;

    public UnityFactory3(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
            
        this.container = container;
    }

    public T Create(T1 param1, T2 param2, T3 param3)
    {
        return container.Resolve<T>(
            new DependencyOverride<T1>(param1),
            new DependencyOverride<T2>(param2),
            new DependencyOverride<T3>(param3));
    }

    /// <summary>
    /// The name selects which registration of T is resolved. The overrides apply just as in the
    /// unnamed overload.
    /// </summary>
    public T Create(string name, T1 param1, T2 param2, T3 param3)
    {
        return container.Resolve<T>(
            name,
            new DependencyOverride<T1>(param1),
            new DependencyOverride<T2>(param2),
            new DependencyOverride<T3>(param3));
    }
}
