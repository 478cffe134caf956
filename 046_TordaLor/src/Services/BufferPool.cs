/*
 * Hands out freshly allocated byte arrays of the requested length. Returned arrays are dropped, so
 * nothing is reused.
 */
using Newtonsoft.Json;

namespace TordaLor.Services;

internal sealed class BufferPool : IMemoryPool, IArrayPool<byte>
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
