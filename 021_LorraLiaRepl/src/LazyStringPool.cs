using System.Collections.Concurrent;

namespace LorraLia.Repl;

/// <summary>
/// Values made from strings once and handed out again for the same string (ordinal comparison).
/// </summary>
internal sealed class LazyStringPool<T>
{
    private readonly ConcurrentDictionary<string, T> values = new(StringComparer.Ordinal);
    private readonly Func<string, T> factory;

    public LazyStringPool(Func<string, T> factory)
    {
        this.factory = factory;
    }

    public T Get(string key)
    {
        return values.GetOrAdd(key ?? string.Empty, factory);
    }
}
