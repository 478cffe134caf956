/*
 * Rents byte arrays by allocating a new array of exactly the requested length each time, and
 * creates pinned buffers that hold this pool as their source.
 */
using Newtonsoft.Json;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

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

    public PinnedMemoryBuffer RentPinnedBuffer(int length)
    {
        return new PinnedMemoryBuffer(this, length);
    }
}
