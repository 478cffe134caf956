using System.Buffers;
using TordaLor.Logging;

namespace LorraLia.Memory;

/// <summary>
/// Context that starts with the shared byte pool and the DefaultMemoryMapper; both can be replaced.
/// </summary>
public sealed class DefaultMemoryContext : IConfigurableMemoryContext
{
    public DefaultMemoryContext(IFluentLog log)
    {
        Log = log;
    }

    public IFluentLog Log { get; }

    public IMemoryMapper MemoryMapper { get; private set; } = new DefaultMemoryMapper();

    public ArrayPool<byte> MemoryPool { get; private set; } = ArrayPool<byte>.Shared;

    public void UseMemoryPool(ArrayPool<byte> memoryPool)
    {
        MemoryPool = memoryPool;
    }

    public void UseMemoryMapper(IMemoryMapper mapper)
    {
        MemoryMapper = mapper;
    }
}
