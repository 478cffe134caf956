/*
 * Resolves T from a Unity container with two caller-supplied values injected as DependencyOverride
 * instances keyed by type. Callers can resolve the default registration or a registration chosen
 * by name.
 */
using Unity;
using Unity.Resolution;
#nullable enable
namespace TordaLor.Prism;

internal sealed class UnityFactoryWithTwoParameters<T, TParam1, TParam2> : IFactory<T, TParam1, TParam2>, INamedFactory<T, TParam1, TParam2>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithTwoParameters(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(2006));
        this.container = container;
    }

    public T Create(TParam1 param1, TParam2 param2)
    {
        // Overrides are keyed by TParam1 and TParam2, so each value replaces whatever the
        // container would otherwise supply for a dependency of its type.
        return container.Resolve<T>(new ResolverOverride[2]
        {
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2)
        });
    }

    public T Create(string name, TParam1 param1, TParam2 param2)
    {
        return container.Resolve<T>(name, new ResolverOverride[2]
        {
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2)
        });
    }
}
