/*
 * Memory context whose byte pool and mapper can be swapped after creation.
 */
using System.Buffers;

namespace LorraLia.Memory;

public interface IConfigurableMemoryContext : IMemoryContext
{
    void UseMemoryPool(ArrayPool<byte> memoryPool);

    void UseMemoryMapper(IMemoryMapper mapper);
}
