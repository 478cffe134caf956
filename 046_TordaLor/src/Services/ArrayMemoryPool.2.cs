using System.Buffers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ArrayMemoryPool : IMemoryPool, Newtonsoft.Json.IArrayPool<byte>
{
    /// <summary>
    /// Always allocates exactly minimumLength; nothing is pooled.
    /// </summary>
    public byte[] Rent(int minimumLength)
    {
        return new byte[minimumLength];
    }

    /// <summary>
    /// Nothing to do since rented arrays are plain allocations left to the garbage collector.
    /// </summary>
    public void Return(byte[] array)
    {
    }

    /// <summary>
    ///     WARNING! Do note that this method is unsafe and you should really dispose buffer after using this.
    /// </summary>
    public PinnedMemoryBuffer RentPinnedBuffer(int minimumLength)
    {
        return new PinnedMemoryBuffer(this, minimumLength);
    }
}
