/*
 * Resolves T from a Unity container, with four caller values supplied as dependency overrides for
 * their parameter types.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactory4<T, T1, T2, T3, T4> : IFactory<T, T1, T2, T3, T4>
{
    private readonly IUnityContainer container;

    public UnityFactory4(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
            
        this.container = container;
    }

    /// <summary>
    /// Each override replaces the container's own resolution of its type for this one call only.
    /// </summary>
    public T Create(T1 param1, T2 param2, T3 param3, T4 param4)
    {
        return container.Resolve<T>(
            new DependencyOverride<T1>(param1),
            new DependencyOverride<T2>(param2),
            new DependencyOverride<T3>(param3),
            new DependencyOverride<T4>(param4));
    }
}
