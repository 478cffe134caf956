/*
 * Adapts the non-generic caching proxy factory into a typed factory, where each Create call
 * delegates to the injected factory's GetOrCreate for T.
 */
using JetBrains.Annotations;
using TordaLor.Prism;

namespace TordaLor.Caching;

internal sealed class CachingProxyFactory<T> : ICachingProxyFactory<T>, IFactory<T> 
    where T : class
{
    private readonly ICachingProxyFactory proxyFactory;

    public CachingProxyFactory(ICachingProxyFactory proxyFactory)
    {
        this.proxyFactory = proxyFactory;
    }
        
    [NotNull]
    public T Create() => proxyFactory.GetOrCreate<T>();
}
