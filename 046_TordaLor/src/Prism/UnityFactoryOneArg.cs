/*
 * Resolves T from the Unity container with one caller-supplied value overriding the dependency of
 * type T1.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

internal sealed class UnityFactoryOneArg<T, T1> : IFactory<T, T1>, INamedFactory<T, T1>
{
    private readonly IUnityContainer unityContainer;

    public UnityFactoryOneArg(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));
        unityContainer = container;
    }

    public T Create(T1 t1) => unityContainer.Resolve<T>(new DependencyOverride<T1>(t1));

    /// <summary>
    /// Same as the unnamed overload, except the registration of T is chosen by the given name.
    /// </summary>
    public T Create(string name, T1 t1) => unityContainer.Resolve<T>(name, new DependencyOverride<T1>(t1));
}
