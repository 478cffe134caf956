/*
 * Hands out newly allocated byte arrays with no pooling. Return keeps nothing, and pinned buffers
 * are built over this instance.
 */
using Newtonsoft.Json;

namespace TordaLor.Services;

internal sealed class MemoryPool : IMemoryPool, IArrayPool<byte>
{
    public byte[] Rent(int capacity)
    {
        return new byte[capacity];
    }

    public void Return(byte[] array)
    {
    }

    public PinnedMemoryBuffer RentPinnedBuffer(int capacity)
    {
        return new PinnedMemoryBuffer(this, capacity);
    }
}
