/*
 * Resolves T from the Unity container with five constructor values supplied as overrides, each one
 * matched by its type.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryFiveArgs<T, T1, T2, T3, T4, T5> : IFactory<T, T1, T2, T3, T4, T5>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactoryFiveArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        unityContainer = container;
    }

    public T Create(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5)
    {
        // Each override is matched by type, not by position or name. Two type arguments that are
        // the same type therefore aim at the same dependencies.
        return unityContainer.Resolve<T>(new DependencyOverride<T1>(t1), new DependencyOverride<T2>(t2), new DependencyOverride<T3>(t3), new DependencyOverride<T4>(t4), new DependencyOverride<T5>(t5));
    }
}
