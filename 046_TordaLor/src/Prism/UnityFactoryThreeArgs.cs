/*
 * Resolves T from the Unity container with three caller-supplied values overriding dependencies by
 * type. Either the default registration of T is used or a registration picked by name.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryThreeArgs<T, T1, T2, T3> : IFactory<T, T1, T2, T3>, INamedFactory<T, T1, T2, T3>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactoryThreeArgs(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        unityContainer = container;
    }

    public T Create(T1 t1, T2 t2, T3 t3) => unityContainer.Resolve<T>(new DependencyOverride<T1>(t1), new DependencyOverride<T2>(t2), new DependencyOverride<T3>(t3));

    /// <summary>
    /// The name only selects which registration of T to build; the three overrides still match by
    /// type.
    /// </summary>
    public T Create(string name, T1 t1, T2 t2, T3 t3) => unityContainer.Resolve<T>(name, new DependencyOverride<T1>(t1), new DependencyOverride<T2>(t2), new DependencyOverride<T3>(t3));
}
