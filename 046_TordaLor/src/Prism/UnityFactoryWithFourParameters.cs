/*
 * Resolves T from a Unity container, injecting four caller-supplied values. Each value is wrapped
 * in a DependencyOverride matched by its parameter type rather than by constructor position.
 */
using Unity;
using Unity.Resolution;
#nullable enable
namespace TordaLor.Prism;

internal sealed class UnityFactoryWithFourParameters<T, TParam1, TParam2, TParam3, TParam4> : IFactory<T, TParam1, TParam2, TParam3, TParam4>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithFourParameters(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(2356));
        this.container = container;
    }

    public T Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4)
    {
        // Overrides match by type, not by order, so the order of this array does not pick which
        // constructor argument receives which value.
        return container.Resolve<T>(new ResolverOverride[4]
        {
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2),
            new DependencyOverride<TParam3>(param3),
            new DependencyOverride<TParam4>(param4)
        });
    }
}
