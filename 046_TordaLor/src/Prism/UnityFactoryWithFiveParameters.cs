/*
 * Builds T from a Unity container using five values supplied by the caller. Each value becomes a
 * DependencyOverride keyed by its parameter type, so the container injects it wherever a
 * dependency of that type is needed during this resolution.
 */
using Unity;
using Unity.Resolution;
#nullable enable
namespace TordaLor.Prism;

internal sealed class UnityFactoryWithFiveParameters<T, TParam1, TParam2, TParam3, TParam4, TParam5> : IFactory<T, TParam1, TParam2, TParam3, TParam4, TParam5>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithFiveParameters(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, ResourceStrings.GetString(2465));
        this.container = container;
    }

    public T Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5)
    {
        // A new override array is built on every call, so values passed to one Create never carry
        // over into a later one.
        return container.Resolve<T>(new ResolverOverride[5]
        {
            new DependencyOverride<TParam1>(param1),
            new DependencyOverride<TParam2>(param2),
            new DependencyOverride<TParam3>(param3),
            new DependencyOverride<TParam4>(param4),
            new DependencyOverride<TParam5>(param5)
        });
    }
}
