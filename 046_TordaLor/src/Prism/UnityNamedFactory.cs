/*
 * Resolves TOut from a Unity container and passes three caller values as dependency overrides.
 * Parameters of those types get these values, not registered ones.
 */
using Unity;

namespace TordaLor.Prism;

internal sealed class UnityNamedFactory<TOut, TArg1, TArg2, TArg3> : IFactory<TOut, TArg1, TArg2, TArg3>, INamedFactory<TOut, TArg1, TArg2, TArg3>
{
    private readonly IUnityContainer container;

    public UnityNamedFactory(IUnityContainer container)
    {
        // A null container is rejected here, not at the first Create.
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(30087));
        this.container = container;
    }

    public TOut Create(TArg1 arg1, TArg2 arg2, TArg3 arg3)
    {
        return container.Resolve<TOut>(
            new Unity.Resolution.DependencyOverride<TArg1>(arg1),
            new Unity.Resolution.DependencyOverride<TArg2>(arg2),
            new Unity.Resolution.DependencyOverride<TArg3>(arg3));
    }

    /// <summary>
    /// The name selects a named registration of TOut, with the same overrides.
    /// </summary>
    public TOut Create(string name, TArg1 arg1, TArg2 arg2, TArg3 arg3)
    {
        return container.Resolve<TOut>(name,
            new Unity.Resolution.DependencyOverride<TArg1>(arg1),
            new Unity.Resolution.DependencyOverride<TArg2>(arg2),
            new Unity.Resolution.DependencyOverride<TArg3>(arg3));
    }
}
