/*
 * Hands out byte arrays by allocating a new one for each request; returned arrays are dropped, so
 * nothing is reused.
 */
using TordaLor.Modularity;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ByteArrayPool : IMemoryPool, IArrayPool<byte>
{
    public byte[] Rent(int minimumLength)
    {
        // The array has exactly the requested length, never more.
        return new byte[minimumLength];
    }

    public void Return(byte[] array)
    {
    }

    public PinnedMemoryBuffer RentPinnedBuffer(int minimumBufferSize)
    {
        return new PinnedMemoryBuffer(this, minimumBufferSize);
    }
}
