/*
 * Rent allocates a new byte array each time and Return keeps nothing, so nothing is ever pooled.
 */
using Newtonsoft.Json;

namespace TordaLor.Services;

internal sealed class MemoryPool : IMemoryPool, IArrayPool<byte>
{
    public byte[] Rent(int minimumLength)
    {
        return new byte[minimumLength];
    }

    public void Return(byte[] array)
    {
        //no-op
    }

    public PinnedMemoryBuffer RentPinnedBuffer(int size)
    {
        return new PinnedMemoryBuffer(this, size);
    }
}
