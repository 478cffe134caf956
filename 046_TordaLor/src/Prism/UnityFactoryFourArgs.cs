/*
 * Resolves T from the Unity container with four caller-supplied values passed as dependency
 * overrides matched by type.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryFourArgs<T, T1, T2, T3, T4> : IFactory<T, T1, T2, T3, T4>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactoryFourArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        unityContainer = container;
    }

    /// <summary>
    /// There is no named variant here, so only the default registration of T can be built this way.
    /// </summary>
    public T Create(T1 t1, T2 t2, T3 t3, T4 t4) => unityContainer.Resolve<T>(new DependencyOverride<T1>(t1), new DependencyOverride<T2>(t2), new DependencyOverride<T3>(t3), new DependencyOverride<T4>(t4));
}
