/*
 * Every rent allocates a new byte array of exactly the requested length; returned arrays are
 * discarded rather than reused.
 */
using Newtonsoft.Json;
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

    public PinnedMemoryBuffer RentPinnedBuffer(int byteSize)
    {
        return new PinnedMemoryBuffer(this, byteSize);
    }
}
