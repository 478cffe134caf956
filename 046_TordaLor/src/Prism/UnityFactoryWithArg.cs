using TordaLor.Caching;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism;

/// <summary>
/// Each argument is supplied as a DependencyOverride. It replaces any dependency of that type while
/// the container builds the object, not just a constructor parameter at a fixed position.
/// </summary>
internal sealed class UnityFactoryWithArg<TResult, TArg1> : IFactory<TResult, TArg1>, INamedFactory<TResult, TArg1>
{
    private readonly IUnityContainer container;

    public UnityFactoryWithArg(IUnityContainer container)
    {
        Guard.ArgumentNotNull(container, nameof(container));

        this.container = container;
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(TArg1 arg1)
    {
        // An argument of a type the object graph never asks for is silently unused.
        return container.Resolve<TResult>(new ResolverOverride[]
        {
            new DependencyOverride<TArg1>(arg1)
        });
    }

    /// <summary>
    /// <para>Creates the instance using the values passed as arguments.</para>
    /// </summary>
    public TResult Create(string name, TArg1 arg1)
    {
        return container.Resolve<TResult>(name, new ResolverOverride[]
        {
            new DependencyOverride<TArg1>(arg1)
        });
    }
}
