/*
 * Allocates a new byte array of exactly the requested length on every rent. Return keeps nothing,
 * and pinned buffers are built against this pool.
 */
using Newtonsoft.Json;
using TordaLor.Modularity;

namespace TordaLor.Services;

internal sealed class MemoryPool : IMemoryPool, IArrayPool<byte>
{
    public byte[] Rent(int minimumLength)
    {
        return new byte[minimumLength];
    }

    public void Return(byte[] array)
    {
    }
    
    public PinnedMemoryBuffer RentPinnedBuffer(int minimumLength)
    {
        return new PinnedMemoryBuffer(this, minimumLength);
    }
}
