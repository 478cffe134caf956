/*
 * Hands out a freshly allocated byte array of exactly the requested length and ignores returns, so
 * nothing is reused.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class BytePool : IMemoryPool, Newtonsoft.Json.IArrayPool<byte>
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
