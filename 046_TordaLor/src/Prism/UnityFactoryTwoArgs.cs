/*
 * Resolves T from the Unity container with two caller-supplied values overriding dependencies of
 * types T1 and T2.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryTwoArgs<T, T1, T2> : IFactory<T, T1, T2>, INamedFactory<T, T1, T2>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactoryTwoArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        unityContainer = container;
    }

    public T Create(T1 t1, T2 t2) => unityContainer.Resolve<T>(new DependencyOverride<T1>(t1), new DependencyOverride<T2>(t2));

    /// <summary>
    /// The name selects which registration of T is built. Overrides still match by type, so T1 and
    /// T2 should differ.
    /// </summary>
    public T Create(string name, T1 t1, T2 t2) => unityContainer.Resolve<T>(name, new DependencyOverride<T1>(t1), new DependencyOverride<T2>(t2));
}
