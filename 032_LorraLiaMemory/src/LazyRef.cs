using System;

namespace LorraLia.Memory;

/// <summary>
/// IRef that creates the resource with factory on first use and hands it to release on Dispose (only if
/// it was created).
/// </summary>
public sealed class LazyRef<T> : IRef<T>
{
    private readonly Lazy<T> resource;
    private readonly Action<T> release;

    public LazyRef(Func<T> factory, Action<T> release)
    {
        resource = new Lazy<T>(factory);
        this.release = release;
    }

    public RefValue<T> Value => new(resource.Value);

    public void Dispose()
    {
        if (resource.IsValueCreated)
        {
            release(resource.Value);
        }
    }
}
