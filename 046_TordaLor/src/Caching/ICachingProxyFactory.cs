using TordaLor.Prism;

namespace TordaLor.Caching;

/// <summary>
/// Hands out one shared instance per type, created on first request.
/// </summary>
public interface ICachingProxyFactory
{
    T GetOrCreate<T>() where T : class;
}

/// <summary>
/// Factory of T whose instances come from the caching proxy factory.
/// </summary>
public interface ICachingProxyFactory<out T> : IFactory<T>
{
}
