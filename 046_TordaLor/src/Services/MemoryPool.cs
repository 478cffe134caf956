using System.Linq;
using Newtonsoft.Json;

namespace TordaLor.Services;

/// <summary>
/// Every rent allocates a fresh array and returned arrays are dropped, so nothing is ever reused.
/// </summary>
internal sealed class MemoryPool : IMemoryPool, IArrayPool<byte>
{
    /// <summary>
    /// Rents a byte array of the specified size from the memory pool.
    /// </summary>
    /// <param name="minimumLength">The minimum length of the byte array to be rented.</param>
    /// <returns>The rented byte array.</returns>
    public byte[] Rent(int minimumLength)
    {
        // The length is exactly minimumLength, never larger.
        return new byte[minimumLength];
    }

    /// <summary>
    /// Returns an array to the pool.
    /// </summary>
    /// <param name="array">The array to be returned to the pool.</param>
    public void Return(byte[] array)
    {
    }

    public PinnedMemoryBuffer RentPinnedBuffer(int size)
    {
        // The buffer keeps a reference to this pool.
        return new(this, size);
    }
}
