/*
 * Resolves T from a Unity container, injecting three caller-supplied values through
 * DependencyOverride instances matched by parameter type. There is a default-registration overload
 * and a named-registration overload, and both build identical override arrays.
 */
using Unity;
using Unity.Resolution;
#nullable enable
namespace TordaLor.Prism;

internal sealed class UnityFactoryWithThreeParameters<T, TParam1, TParam2, TParam3> : IFactory<T, TParam1, TParam2, TParam3>,
    INamedFactory<T, TParam1, TParam2, TParam3>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithThreeParameters(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(2338));
        this.container = container;
    }

    /// <summary>
    /// Each call resolves a new build of T with these values overriding any container-supplied
    /// dependency of the same types.
    /// </summary>
    public T Create(TParam1 param1, TParam2 param2, TParam3 param3)
    {
        return container.Resolve<T>(new ResolverOverride[3]
        {
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2),
            new DependencyOverride<TParam3>(param3)
        });
    }

    /// <summary>
    /// The name picks the registration of T, while the overrides still apply by type exactly as in
    /// the unnamed overload.
    /// </summary>
    public T Create(string name, TParam1 param1, TParam2 param2, TParam3 param3)
    {
        return container.Resolve<T>(name, new ResolverOverride[3]
        {
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2),
            new DependencyOverride<TParam3>(param3)
        });
    }
}
