/*
 * Adapts a non-generic caching proxy factory to the typed IFactory<T> contract by forwarding each
 * Create call to its generic GetOrCreate<T>.
 */
using TordaLor.Prism;

namespace TordaLor.Caching;

internal sealed class CachingProxyFactory<T> : ICachingProxyFactory<T>, IFactory<T> where T : class
{
    private readonly ICachingProxyFactory cachingProxyFactory;
    
    public CachingProxyFactory(ICachingProxyFactory cachingProxyFactory)
    {
        this.cachingProxyFactory = cachingProxyFactory;
    }

    /// <summary>
    /// Keeps no state of its own, so what each call returns depends entirely on the wrapped
    /// factory.
    /// </summary>
    public T Create()
    {
        return cachingProxyFactory.GetOrCreate<T>();
    }
}
