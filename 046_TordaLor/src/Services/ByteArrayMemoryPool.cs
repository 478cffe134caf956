/*
 * Each rent allocates a new byte array of exactly the requested length; returned arrays are not
 * kept, and pinned buffers are built over this pool.
 */
using System.Buffers;
using Newtonsoft.Json;
using Splat;

namespace TordaLor.Services;

internal sealed class ByteArrayMemoryPool : IMemoryPool, IArrayPool<byte>
{
    public byte[] Rent(int minimumLength)
    {
        return new byte[minimumLength];
    }

    public void Return(byte[]? array)
    {
    }

    public PinnedMemoryBuffer RentPinnedBuffer(int capacity)
    {
        return new PinnedMemoryBuffer(this, capacity);
    }
}
