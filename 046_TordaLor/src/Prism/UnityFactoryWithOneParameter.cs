/*
 * Resolves T from a Unity container, injecting one caller-supplied value as a type-matched
 * DependencyOverride. Resolution can target either the default registration or a named one.
 */
using Unity;
using Unity.Resolution;
#nullable enable
namespace TordaLor.Prism;

internal sealed class UnityFactoryWithOneParameter<T, TParam1> : IFactory<T, TParam1>, INamedFactory<T, TParam1>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithOneParameter(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(2026));
        this.container = container;
    }

    public T Create(TParam1 param1)
    {
        return container.Resolve<T>(new ResolverOverride[1]
        {
            new DependencyOverride<TParam1>(param1)
        });
    }

    public T Create(string name, TParam1 param1)
    {
        // This works like the unnamed overload, but the name selects which registration of T is
        // built.
        return container.Resolve<T>(name, new ResolverOverride[1]
        {
            new DependencyOverride<TParam1>(param1)
        });
    }
}
