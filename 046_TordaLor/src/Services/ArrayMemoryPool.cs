using System.Buffers;
using Newtonsoft.Json;

namespace TordaLor.Services;

/// <summary>
/// Every rent allocates a fresh array, so arrays need not be returned.
/// </summary>
internal sealed class ArrayMemoryPool : IMemoryPool, IArrayPool<byte>
{
    public byte[] Rent(int minimumLength)
    {
        return new byte[minimumLength];
    }

    public void Return(byte[] array)
    {
        // Semantically, there is no need to return this array
    }

    public PinnedMemoryBuffer RentPinnedBuffer(int minimumLength)
    {
        return new PinnedMemoryBuffer(this, minimumLength);
    }
}
