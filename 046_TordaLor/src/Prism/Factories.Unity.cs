using Unity;

namespace TordaLor.Prism;

/// <summary>
/// Resolves TOut with each argument injected as a DependencyOverride by its type, so two arguments
/// sharing a type would override the same dependency.
/// </summary>
internal sealed class UnityNamedFactory<TOut, TArg1, TArg2, TArg3> : IFactory<TOut, TArg1, TArg2, TArg3>, INamedFactory<TOut, TArg1, TArg2, TArg3>
{
    private readonly IUnityContainer container;

    public UnityNamedFactory(IUnityContainer container)
    {
        // Fails fast at construction rather than on the first Create call.
        Guard.ArgumentNotNull(container, StringTable.GetString(30087));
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
    /// Same overrides as the unnamed Create, but resolves the registration with this name instead
    /// of the default one.
    /// </summary>
    public TOut Create(string name, TArg1 arg1, TArg2 arg2, TArg3 arg3)
    {
        return container.Resolve<TOut>(name,
            new Unity.Resolution.DependencyOverride<TArg1>(arg1),
            new Unity.Resolution.DependencyOverride<TArg2>(arg2),
            new Unity.Resolution.DependencyOverride<TArg3>(arg3));
    }
}

/// <summary>
/// Four-argument variant; arguments are matched to constructor dependencies by type, not by
/// position.
/// </summary>
internal sealed class UnityFactory4<TOut, TArg1, TArg2, TArg3, TArg4> : IFactory<TOut, TArg1, TArg2, TArg3, TArg4>
{
    private readonly IUnityContainer container;

    public UnityFactory4(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, StringTable.GetString(30580));
        this.container = container;
    }

    public TOut Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
    {
        return container.Resolve<TOut>(
            new Unity.Resolution.DependencyOverride<TArg1>(arg1),
            new Unity.Resolution.DependencyOverride<TArg2>(arg2),
            new Unity.Resolution.DependencyOverride<TArg3>(arg3),
            new Unity.Resolution.DependencyOverride<TArg4>(arg4));
    }
}

/// <summary>
/// Five-argument variant with the same by-type override rule as the smaller factories.
/// </summary>
internal sealed class UnityFactory5<TOut, TArg1, TArg2, TArg3, TArg4, TArg5> : IFactory<TOut, TArg1, TArg2, TArg3, TArg4, TArg5>
{
    private readonly IUnityContainer container;

    public UnityFactory5(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, StringTable.GetString(2779));
        this.container = container;
    }

    public TOut Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
    {
        return container.Resolve<TOut>(
            new Unity.Resolution.DependencyOverride<TArg1>(arg1),
            new Unity.Resolution.DependencyOverride<TArg2>(arg2),
            new Unity.Resolution.DependencyOverride<TArg3>(arg3),
            new Unity.Resolution.DependencyOverride<TArg4>(arg4),
            new Unity.Resolution.DependencyOverride<TArg5>(arg5));
    }
}
